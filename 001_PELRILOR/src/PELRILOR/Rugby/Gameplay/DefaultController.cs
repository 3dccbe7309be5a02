/*
 * An InputController whose constructor, per-frame update and input handler are all empty, so it
 * takes no gameplay action for any input.
 */
using PELRILOR;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using InputLib;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class DefaultController : InputController
    {
        public DefaultController()
        {
        }

        public override void ControllerUpdate(UserController userController)
        {
        }

        public override void OnHandleInput(UserController userController)
        {
        }
    }
}
