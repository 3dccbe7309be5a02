/*
 * Sizes and positions a foreground sprite over a background sprite to form a scroll bar, with both
 * sizes and offsets given as fractions of the background height.
 */
using UnityEngine;

    public class RugbyScrollBar : MonoBehaviour 
    {
		[SerializeField]
        private UISprite SliderBackground = null;
		
		[SerializeField]
        private UISprite SliderForeGround = null;


        public RugbyScrollBar() { }

        public void SetEnabled(bool enabled)
        {
            gameObject.SetActive( enabled );
        }

        /// <summary>
        /// Foreground height is the background height times the fraction, truncated. Example: 200 ×
        /// 0.25 gives 50.
        /// </summary>
        public void SetSliderSize(float percentage)
        {
            SliderForeGround.height = (int)( ( SliderBackground.height * percentage ) );
        }

        /// <summary>
        /// Moves the foreground down from the background's y by the fraction times the background
        /// height. Example: background y 0, height 200 and 0.5 give -100. Nothing moves when either
        /// sprite is unassigned.
        /// </summary>
        public void SetPercentage(float percentage)
        {
            if ( SliderBackground != null )
            {
                float maxPosition = (float)SliderBackground.height;
                if ( maxPosition == float.NaN ) { maxPosition = 0.0f; }
                if ( percentage == float.NaN ) { percentage = 0.0f; }

                if ( SliderForeGround != null )
                {
                    SliderForeGround.transform.localPosition = new Vector3( SliderForeGround.transform.localPosition.x, ( SliderBackground.transform.localPosition.y - ( percentage * maxPosition ) ), SliderForeGround.transform.localPosition.z );
                }

               
            }
        }
    }
