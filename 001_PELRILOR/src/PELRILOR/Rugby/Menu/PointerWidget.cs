using System.Collections;
using UnityEngine;


namespace PELRILOR.Rugby.Menu
{
    #region PointerWidget

    /// <summary>
    /// Replaces itself at Awake with a copy of rootWidget. Without rootWidget it stays as a widget
    /// that only stores focus and selection flags.
    /// </summary>
    public class PointerWidget : Widget
    {
        #region Public Members

		public Widget rootWidget;

		// used for outside scripts to attach another widget to rootWidget after awake has been called on this
		[HideInInspector]
		public Widget instantiatedForEdit;
        #endregion

		#region Private Members
		private bool inFocus = false;
		private bool isSelected = false;
		#endregion

		#region Unity Lifetime Methods
		/// <summary>
		/// Instantiates the prefab containing the specified widget and reparents our children onto the new prefab. The new prefab copies the values of this prefab as
		/// the rootWidget values are not serialized.
		/// </summary>
		private void Awake()
		{
			if( rootWidget != null )
			{
				GameObject newUIPrefab = Instantiate( rootWidget.gameObject, transform.position, transform.rotation ) as GameObject;
				// The copy takes this object's parent and scale so it lays out where this one sat.
				newUIPrefab.transform.parent = transform.parent;
				newUIPrefab.transform.localScale = transform.localScale;
				// Links the copy to the same parent widget as this one.
				newUIPrefab.GetComponent<Widget>().parentWidget = parentWidget;
				instantiatedForEdit = newUIPrefab.GetComponent<Widget>();

				//reparent our children to the new UI prefab
				while( transform.childCount > 0 )
				{
					transform.GetChild( 0 ).parent = newUIPrefab.transform;
				}
				// Unity destroys the object at the end of the frame, after the children above have
				// moved.
				Destroy( gameObject );
			}
		}

        #endregion

		#region Public Members

        #region Properties
        public override bool IsSelected
        {
			get{ return isSelected; }
			set{ isSelected = value; }
        }

        public override bool InFocus
        {
            get { return inFocus; }
			set { inFocus = value; }
        }

        #endregion

        public override IEnumerator Init()
        {
            yield break;
        }

        public override IEnumerator AnimateIn()
        {
            yield break;
        }

        public override IEnumerator AnimateOut()
        {
            yield break;
        }

        public override void SetVisible(bool visible)
        {
            // Not implemented.
        }

        #endregion
    }

    #endregion
}
