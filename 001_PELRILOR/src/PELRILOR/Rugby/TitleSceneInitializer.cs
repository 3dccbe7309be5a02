/*
 * Sets the static ManagerInitializer.enteredTitleScene flag when this component awakes.
 */
using UnityEngine;

namespace PELRILOR.Rugby {
    public class TitleSceneInitializer : MonoBehaviour {

        private void Awake() {
            ManagerInitializer.enteredTitleScene = true;
        }
    }
}
