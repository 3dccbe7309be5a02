/*
 * Shows one string at a time from a list on a label, stepping with NextString and PreviousString
 * and optionally wrapping at either end. Setters and the step methods only set needsUpdate; Update
 * then copies the string at index into textLabel once per change, skipping any index outside the
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PELRILOR.Rugby.Menu {
    public class TextListButton : MonoBehaviour {
        public UILabel textLabel;
        public UISprite rollOver;
        int index;
        List<string> strings = new List<string>();
        bool loopStrings = true;
        bool needsUpdate;

        public List<string> StringList {
            get {
                return strings;
            }
            set {
                strings = value;
                needsUpdate = true;

                // Clamps the kept index into the new list; with an empty list Count - 1 is -1, so
                // index becomes -1 and UpdateText leaves the label unchanged.
                if( index < 0 ) {
                    index = 0;
                }
                else if( index > strings.Count - 1 ) {
                    index = strings.Count - 1;
                }
            }
        }

        public int Index {
            get {
                return index;
            }
            set {
                // Not clamped here; an out-of-range value leaves the label showing its previous
                // text.
                index = value;
                needsUpdate = true;
            }
        }

        public bool LoopStrings {
            get {
                return loopStrings;
            }
            set {
                loopStrings = value;
            }
        }

        public void Start() {
            if( textLabel != null ) {
                textLabel.bitmapFont = FontManager.GetInstance().GetCurrentFont( FontManager.FontStyle.button );
            }
        }

        public void Update() {
            if( needsUpdate ) {
                UpdateText();
                needsUpdate = false;
            }
        }

        public void UpdateText() {
            if( textLabel != null && IsIndexValid() ) {
                textLabel.text = strings[index];
            }
        }

        bool IsIndexValid() {
            if( index >= 0 && index < strings.Count ) {
                return true;
            }
            return false;
        }

        public void NextString() {
            ++index;
            // Without looping the index can run past either end and stays there, while the label
            // keeps its last valid text.
            if( loopStrings && index >= strings.Count() ) {
                index = 0;
            }
            needsUpdate = true;
        }

        public void PreviousString() {
            --index;
            if( loopStrings && index < 0 ) {
                index = strings.Count - 1;
            }
            needsUpdate = true;
        }

        public void Hover( bool enabled ) {
            if( rollOver != null ) {
                rollOver.enabled = enabled;
            }
        }

        public string GetString() {
            // No range check: an index outside the list throws ArgumentOutOfRangeException.
            return strings[index];
        }
    }
}
