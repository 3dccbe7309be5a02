/*
 * Shows contextual button prompts in two HUD columns of four slots each, one column per side, and
 * records which slots are filled in two bool arrays. New prompts go into the slot after the last
 * filled one, and removing a prompt shifts the later prompts up by copying their button and text.
 * Match events such as halftime, set-piece endings and ball bounces in open play clear every slot
 * through a coroutine that waits for the end of the frame. While that coroutine runs,
 * QueueControlPrompt holds new prompts in a list and replays them after the clear. Phase helpers
 * for rugby situations add their prompt sets, and most of them do so only when the side's first
 * slot is free.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.Gameplay
{
	public class ControlPromptManager : MonoBehaviour 
	{
		//
		// Member Types

		public enum ButtonsPrompt
		{
			Button_X,
			Button_Y,
			Button_A,
			Button_B,
			Button_RT,
			Button_RB,
			Button_R3,
			Button_RStick,
			Button_RStickUp,
			Button_RStickDown,
			Button_LT,
			Button_LB,
			Button_L3,
			Button_LStick,
			Button_Start,
			Button_Select,
			None,
			MAX,
		};

		/// <summary>
		/// Holds the arguments of a prompt held back by QueueControlPrompt during a clear;
		/// IsPromptAlreadyQueued compares its button, instructions and leftSide.
		/// </summary>
		public struct ControlPromptInfo
		{
			public ButtonsPrompt button;
			public string instructions;
			public bool leftSide;
			public int index;
		}

		//
		// Member Variables

		public ControlPrompt ControlLeft1;
		public ControlPrompt ControlLeft2;
		public ControlPrompt ControlLeft3;
		public ControlPrompt ControlLeft4;
		
		public ControlPrompt ControlRight1;
		public ControlPrompt ControlRight2;
		public ControlPrompt ControlRight3;
		public ControlPrompt ControlRight4;
		
		/// <summary>
		/// Kept apart from the slot arrays, so neither clear method hides it; only
		/// RemovePausePrompt does.
		/// </summary>
		public PausePrompt PausePrompt;

		/// <summary>
		/// Defaults to true and is refreshed from the game options in Start and on SettingsChanged;
		/// when false, adding and copying do nothing, but removals still run.
		/// </summary>
		private bool controlPromptsEnabled = true;

		/// <summary>
		/// Entry i is true while slot i on that side shows a prompt; adds fill upward from 0 and
		/// removals shift prompts down, so the filled slots stay contiguous from 0 unless an index
		/// is written directly.
		/// </summary>
		bool[] activeControlPromptLeft = new bool[4];
		bool[] activeControlPromptRight = new bool[4];

		/// <summary>
		/// Prompts requested through QueueControlPrompt while a clear is pending; AddQueuedPrompts
		/// replays them and then empties the list.
		/// </summary>
		private List<ControlPromptInfo> queuedPrompts = new List<ControlPromptInfo>(8);
		/// <summary>
		/// True from the start of RemoveAllControlPromptAsync until the queued prompts have been
		/// replayed; QueueControlPrompt uses it to decide whether to hold or add.
		/// </summary>
		private bool inStopCoroutine = false;

		//
		// Properties

		private Referee referee
		{
			// Looked up from the RugbyGame singleton on every access, so it follows whichever
			// referee the current game holds.
			get { return RugbyGame.GetInstance().Referee; }
		}

		//
		// Startup

		// Use this for initialization
		public void Start()
		{
			// If GameManager or its options are missing, the enabled flag keeps its default of
			// true.
			queuedPrompts.Clear();

			GameManager gameManager = GameManager.GetInstance();
			if(gameManager != null && gameManager.GetGameOptions() != null)
			{
				controlPromptsEnabled = gameManager.GetGameOptions().ControlHelpPromptsEnabled;
			}

			// Each slot is told which column it belongs to before any prompt is added.
			ControlLeft1.SetLeftSide(true);
			ControlLeft2.SetLeftSide(true);
			ControlLeft3.SetLeftSide(true);
			ControlLeft4.SetLeftSide(true);

			ControlRight1.SetLeftSide(false);
			ControlRight2.SetLeftSide(false);
			ControlRight3.SetLeftSide(false);
			ControlRight4.SetLeftSide(false);

			for(int i = 0; i < activeControlPromptLeft.Length; ++i)
			{
				activeControlPromptLeft[i] = false;
				activeControlPromptRight[i] = false;
			}
			
			// Listeners registered here are removed in OnDestroy through ReleaseEventHandlers.
			RegisterEventHandlers();
		}

		public void OnDestroy()
		{
			queuedPrompts.Clear();
			ReleaseEventHandlers();
		}

		//
		// Event handlers

		public void RegisterEventHandlers()
		{
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.Halftime>(OnHalftime);
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.Fulltime>(OnFulltime);
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.ExtraTime>(OnExtratime);
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.BallBounce>(OnBounceBall);
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.MaulEnded>(OnMaulEnded);
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.ScrumEnded>(OnScrumEnded);
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.RuckEnd>(OnRuckEnded);
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.GameStateChange>(OnChangeState);
			GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.SettingsChanged>(OnSettingsChange);
		}

		public void ReleaseEventHandlers()
		{
			// When GameEventManager.Exists() is false, removal is skipped, so a teardown that runs
			// after the event manager is gone does not touch Instance.
			if(GameEventManager.Exists() == true)
			{
				GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.Halftime>(OnHalftime);
				GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.Fulltime>(OnFulltime);
				GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.ExtraTime>(OnExtratime);
				GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.BallBounce>(OnBounceBall);
				GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.MaulEnded>(OnMaulEnded);
				GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.ScrumEnded>(OnScrumEnded);
				GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.RuckEnd>(OnRuckEnded);
				GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.GameStateChange>(OnChangeState);
				GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.SettingsChanged>(OnSettingsChange);
			}
		}
		
		/// <summary>
		/// Turning prompts off clears both columns through the coroutine; turning them back on
		/// restores nothing, and new prompts appear only as later calls add them.
		/// </summary>
		public void OnSettingsChange(SettingsChanged eventData)
		{
			GameManager gameManager = GameManager.GetInstance();
			
			if(gameManager != null)
			{
				GameOptions gameOptions = gameManager.GetGameOptions();
				
				if(gameOptions != null)
				{
					controlPromptsEnabled = gameOptions.ControlHelpPromptsEnabled;
					if(controlPromptsEnabled == false)
					{
						RemoveAllControlPrompt();
					}
				}
			}
		}

		//
		// Main API

		public bool IsPromptAlreadyQueued(ButtonsPrompt button, string instructions, bool leftSide)
		{
			for(int i = 0; i < queuedPrompts.Count; i++)
			{
				ControlPromptInfo info = queuedPrompts[i];
				if(info.button == button && info.instructions == instructions && info.leftSide == leftSide)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// During a pending clear, the prompt is stored, skipping exact duplicates, so it is added
		/// after the end-of-frame wipe instead of being erased by it. Otherwise it is added at
		/// once.
		/// </summary>
		public void QueueControlPrompt(ButtonsPrompt button, string instructions, bool leftSide)
		{
			if(inStopCoroutine)
			{
				if(IsPromptAlreadyQueued(button, instructions, leftSide))
				{
					return;
				}
				ControlPromptInfo info = new ControlPromptInfo();
				info.button = button;
				info.instructions = instructions;
				info.leftSide = leftSide;
				queuedPrompts.Add(info);
			}
			else
			{
				AddControlPrompt(button, instructions, leftSide);
			}
		}	

		// Add contextual command prompt
		public void AddControlPrompt(ButtonsPrompt button, string instructions, bool leftSide)
		{
			// Next slot is one past the highest filled slot. For example, left flags [true, true,
			// false, false] give index 2, so ControlLeft3. With all four filled, the index is 4,
			// which the overload ignores. The same button can be added twice and take two slots.
			int index = 0;
			
			if(leftSide == true)
			{
				for(int i = 0; i < activeControlPromptLeft.Length; ++i)
				{
					if(activeControlPromptLeft[i] == true)
					{
						index = i + 1;
					}
				}
			}
			else
			{
				for(int i = 0; i < activeControlPromptRight.Length; ++i)
				{
					if(activeControlPromptRight[i] == true)
					{
						index = i + 1;
					}
				}
			}
			
			AddControlPrompt(button, instructions, leftSide, index);
		}
		
		/// <summary>
		/// An index outside 0..3 matches no case and nothing changes. Writing directly at, say, 3
		/// sets that flag, and the automatic overload then returns 4 for that side until slot 3 is
		/// cleared.
		/// </summary>
		public void AddControlPrompt(ButtonsPrompt button, string instructions, bool leftSide, int index)
		{
			if(controlPromptsEnabled == false)
			{
				return;
			}

			if(leftSide == true)
			{
				switch(index)
				{
				case 0:
					activeControlPromptLeft[index] = true;
					ControlLeft1.SetButton(button);
					ControlLeft1.SetInstructions(instructions);
					ControlLeft1.SetEnabled(true);
					break;
				case 1:
					activeControlPromptLeft[index] = true;
					ControlLeft2.SetButton(button);
					ControlLeft2.SetInstructions(instructions);
					ControlLeft2.SetEnabled(true);
					break;
				case 2:
					activeControlPromptLeft[index] = true;
					ControlLeft3.SetButton(button);
					ControlLeft3.SetInstructions(instructions);
					ControlLeft3.SetEnabled(true);
					break;
				case 3:
					activeControlPromptLeft[index] = true;
					ControlLeft4.SetButton(button);
					ControlLeft4.SetInstructions(instructions);
					ControlLeft4.SetEnabled(true);
					break;
				}
			}
			else
			{
				switch(index)
				{
				case 0:
					activeControlPromptRight[index] = true;
					ControlRight1.SetButton(button);
					ControlRight1.SetInstructions(instructions);
					ControlRight1.SetEnabled(true);
					break;
				case 1:
					activeControlPromptRight[index] = true;
					ControlRight2.SetButton(button);
					ControlRight2.SetInstructions(instructions);
					ControlRight2.SetEnabled(true);
					break;
				case 2:
					activeControlPromptRight[index] = true;
					ControlRight3.SetButton(button);
					ControlRight3.SetInstructions(instructions);
					ControlRight3.SetEnabled(true);
					break;
				case 3:
					activeControlPromptRight[index] = true;
					ControlRight4.SetButton(button);
					ControlRight4.SetInstructions(instructions);
					ControlRight4.SetEnabled(true);
					break;
				}
			}
		}
			
		/// <summary>
		/// Uses the Start button with the localized menu string; it does not check
		/// controlPromptsEnabled and does not use the slot arrays.
		/// </summary>
		public void AddPausePrompt()
		{
			PausePrompt.SetButton(ButtonsPrompt.Button_Start);
			PausePrompt.SetInstructions(LocalizedTextObject.GetLocalizedText("STR_MENU"));
			PausePrompt.SetEnabled(true);
		}

		public void RemovePausePrompt()
		{
			PausePrompt.SetEnabled(false);
		}

		/// <summary>
		/// Clears one side immediately, without the coroutine and without touching the queue.
		/// </summary>
		public void RemoveAllControlPrompt(bool leftside)
		{
			if(leftside == true)
			{
				ControlLeft1.SetEnabled(false);
				ControlLeft2.SetEnabled(false);
				ControlLeft3.SetEnabled(false);
				ControlLeft4.SetEnabled(false);
				
				for(int i = 0; i < activeControlPromptLeft.Length; i++)
				{
					activeControlPromptLeft[i] = false;
				}
			}
			else
			{
				ControlRight1.SetEnabled(false);
				ControlRight2.SetEnabled(false);
				ControlRight3.SetEnabled(false);
				ControlRight4.SetEnabled(false);
				
				for(int i = 0; i < activeControlPromptRight.Length; i++)
				{
					activeControlPromptRight[i] = false;
				}
			}
		}

		public void RemoveAllControlPrompt()
		{
			// Unity cannot start a coroutine on an inactive GameObject, so when the object is
			// inactive in the hierarchy nothing is cleared.
			if(base.gameObject.activeInHierarchy)
			{
				StartCoroutine( RemoveAllControlPromptAsync() );
			}
		}

		/// <summary>
		/// The flag is set before the first yield, so QueueControlPrompt calls made later in the
		/// same frame are held back. Direct AddControlPrompt calls made during that time still fill
		/// slots, and the end-of-frame wipe erases them.
		/// </summary>
		public IEnumerator RemoveAllControlPromptAsync()
		{
			inStopCoroutine = true;

			yield return new WaitForEndOfFrame();

			// All eight slots are hidden and all flags reset together after rendering of the
			// current frame.
			ControlLeft1.SetEnabled(false);
			ControlLeft2.SetEnabled(false);
			ControlLeft3.SetEnabled(false);
			ControlLeft4.SetEnabled(false);
			
			ControlRight1.SetEnabled(false);
			ControlRight2.SetEnabled(false);
			ControlRight3.SetEnabled(false);
			ControlRight4.SetEnabled(false);
			
			for(int i = 0; i < activeControlPromptLeft.Length; i++)
			{
				activeControlPromptLeft[i] = false;
				activeControlPromptRight[i] = false;
			}

			// Waits one more frame, so queued prompts show the frame after the wipe.
			yield return null;

			AddQueuedPrompts();

			inStopCoroutine = false;

			yield break;
		}

		/// <summary>
		/// Replays in insertion order, so the first queued prompt takes the lowest free slot. It
		/// calls AddControlPrompt directly, so the still-true inStopCoroutine cannot send entries
		/// back into the list being read.
		/// </summary>
		private void AddQueuedPrompts()
		{
			for(int i = 0; i < queuedPrompts.Count; i++)
			{
				ControlPromptInfo info = queuedPrompts[i];
				AddControlPrompt(info.button, info.instructions, info.leftSide);
			}
			queuedPrompts.Clear();
		}

		/// <summary>
		/// Looks only at filled slots and compares only the button, not the text. If several slots
		/// hold the button, the last one found wins. If none matches, the index stays -1, which the
		/// index overload ignores.
		/// </summary>
		public void RemoveControlPrompt(ButtonsPrompt button, bool leftSide)
		{
			int index = -1;
			
			if(leftSide == true)
			{
				for(int i = 0; i < activeControlPromptLeft.Length; i++)
				{
					if(activeControlPromptLeft[i] == true)
					{
						switch(i)
						{
						case 0:
							if(ControlLeft1.GetButton() == button)
							{
								index = 0;
							}
							break;
						case 1:
							if(ControlLeft2.GetButton() == button)
							{	
								index = 1;
							}
							break;
						case 2:
							if(ControlLeft3.GetButton() == button)
							{
								index = 2;
							}
							break;
						case 3:
							if(ControlLeft4.GetButton() == button)
							{
								index = 3;
							}
							break;
						}
					}
				}
			}
			else
			{
				for(int i = 0; i < activeControlPromptRight.Length; i++)
				{
					if(activeControlPromptRight[i] == true)
					{
						switch(i)
						{
						case 0:
							if(ControlRight1.GetButton() == button)
							{
								index = 0;
							}
							break;
						case 1:
							if(ControlRight2.GetButton() == button)
							{	
								index = 1;
							}
							break;
						case 2:
							if(ControlRight3.GetButton() == button)
							{
								index = 2;
							}
							break;
						case 3:
							if(ControlRight4.GetButton() == button)
							{
								index = 3;
							}
							break;
						}
					}
				}
			}
			
			RemoveControlPrompt(index, leftSide);
		}	

		// Specify index to remove
		public void RemoveControlPrompt(int index, bool leftSide)
		{
			if(leftSide == true)
			{
				switch(index)
				{
				case 0:
					if(activeControlPromptLeft[1] == true)
					{
						CopyControlPrompt(ControlLeft1, ControlLeft2);
					}
					else
					{
						activeControlPromptLeft[0] = false;
						ControlLeft1.SetEnabled(false);	
					}
					goto case 1;
					
				case 1:
					if(activeControlPromptLeft[2] == true)
					{
						CopyControlPrompt(ControlLeft2, ControlLeft3);			
					}
					else
					{
						activeControlPromptLeft[1] = false;
						ControlLeft2.SetEnabled(false);	
					}
					goto case 2;
					
				case 2:
					if(activeControlPromptLeft[3] == true)
					{
						CopyControlPrompt(ControlLeft3, ControlLeft4);	
					}
					else
					{
						activeControlPromptLeft[2] = false;
						ControlLeft3.SetEnabled(false);	
					}
					goto case 3;
					
				case 3:
					activeControlPromptLeft[3] = false;
					ControlLeft4.SetEnabled(false);
					break;
				}
			}
			else
			{
				switch(index)
				{
					case 0:
						if(activeControlPromptRight[1] == true)
						{
							CopyControlPrompt(ControlRight1, ControlRight2);
						}
						else
						{
							activeControlPromptRight[0] = false;
							ControlRight1.SetEnabled(false);	
						}
						goto case 1;
						
					case 1:
						if(activeControlPromptRight[2] == true)
						{
							CopyControlPrompt(ControlRight2, ControlRight3);			
						}
						else
						{
							activeControlPromptRight[1] = false;
							ControlRight2.SetEnabled(false);	
						}
						goto case 2;
						
					case 2:
						if(activeControlPromptRight[3] == true)
						{
							CopyControlPrompt(ControlRight3, ControlRight4);	
						}
						else
						{
							activeControlPromptRight[2] = false;
							ControlRight3.SetEnabled(false);	
						}
						goto case 3;
						
					case 3:
						activeControlPromptRight[3] = false;
						ControlRight4.SetEnabled(false);
						break;
				}
			}
		}

		/// <summary>
		/// Destination comes first; only the button and instructions move, and the destination's
		/// enabled state and side stay as they were.
		/// </summary>
		public void CopyControlPrompt(ControlPrompt copyTo, ControlPrompt copyFrom)
		{
			if(controlPromptsEnabled == false)
			{
				return;
			}

			copyTo.SetButton(copyFrom.GetButton());
			copyTo.SetInstructions(copyFrom.GetInstructions());		
		}

		//
		// Convenience functions
		//

		// Add ruck point commands
		public void AddRuckReleaseControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_RELEASE_BALL"), leftSide);
			}
		}

		public void AddRuckOffenseControls(bool leftSide)
		{
			// Removing the release (A) and X prompts first can free slot 0, so the empty check can
			// pass right after AddRuckReleaseControls.
			RemoveControlPrompt(ButtonsPrompt.Button_A, leftSide);
			RemoveControlPrompt(ButtonsPrompt.Button_X, leftSide);
			
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_RStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_RUCK"), leftSide);
				AddControlPrompt(ButtonsPrompt.Button_RT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_SECURE"), leftSide);
			}
		}

		public void AddRuckDefenseControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_RStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_RUCK"), leftSide);
				AddControlPrompt(ButtonsPrompt.Button_RT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_STEAL"), leftSide);
			}
		}

		/// <summary>
		/// Clears the ruck RStick/RT prompts on both sides, then adds four prompts without an empty
		/// check. If this side still shows one other prompt, the fourth add gets index 4 and is
		/// dropped.
		/// </summary>
		public void AddRuckPostSecureControls(bool leftSide)
		{
			RemoveControlPrompt(ButtonsPrompt.Button_RStick, leftSide);
			RemoveControlPrompt(ButtonsPrompt.Button_RT, leftSide);	
			RemoveControlPrompt(ButtonsPrompt.Button_RStick, !leftSide);
			RemoveControlPrompt(ButtonsPrompt.Button_RT, !leftSide);	

			AddControlPrompt(ButtonsPrompt.Button_RB, LocalizedTextObject.GetLocalizedText("STR_SHORT_PASS"), leftSide);
			AddControlPrompt(ButtonsPrompt.Button_B, LocalizedTextObject.GetLocalizedText("STR_PROMPT_RUN"), leftSide);	
			AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_PROMPT_KICK"), leftSide);
			AddControlPrompt(ButtonsPrompt.Button_RT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_PASS"), leftSide);			
		}

		// Add scrum point commands
		public void AddScrumFeedControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_PROMPT_FEED"), leftSide);
			}
		}

		public void AddScrumHookControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_RT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_HOOK"), leftSide);
			}
		}

		public void AddScrumPushControls(bool leftSide)
		{
			// Removes the hook (RT) prompt from AddScrumHookControls before checking slot 0.
			RemoveControlPrompt(ButtonsPrompt.Button_RT, leftSide);
			
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_RStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_PUSH"), leftSide);
			}
		}

		/// <summary>
		/// Same pattern as the ruck post-secure set: both sides lose RStick and RT, then three
		/// prompts are added without an empty check.
		/// </summary>
		public void AddScrumPostSecureControls(bool leftSide)
		{
			RemoveControlPrompt(ButtonsPrompt.Button_RStick, leftSide);
			RemoveControlPrompt(ButtonsPrompt.Button_RT, leftSide);
			RemoveControlPrompt(ButtonsPrompt.Button_RStick, !leftSide);
			RemoveControlPrompt(ButtonsPrompt.Button_RT, !leftSide);	

			AddControlPrompt(ButtonsPrompt.Button_RT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_PASS"), leftSide);
			AddControlPrompt(ButtonsPrompt.Button_B, LocalizedTextObject.GetLocalizedText("STR_PROMPT_RUN"), leftSide);
			AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_PROMPT_KICK"), leftSide);
		}

		// Add lineout commands
		public void AddLineoutOffenseControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_RT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_THROW"), leftSide);
				AddControlPrompt(ButtonsPrompt.Button_LT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_JUMP"), leftSide);	
				AddControlPrompt(ButtonsPrompt.Button_RB, LocalizedTextObject.GetLocalizedText("STR_FORMATION"), leftSide);	
				AddControlPrompt(ButtonsPrompt.Button_RStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_SELECT_JUMPER"), leftSide);	
			}
		}

		public void AddLineoutDefenseControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_RStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_SELECT_JUMPER"), leftSide);	
				AddControlPrompt(ButtonsPrompt.Button_LT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_JUMP"), leftSide);
			}
		}

		public void AddEasyLineoutOffenseControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_RStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_SELECT_JUMPER"), leftSide);	
				AddControlPrompt(ButtonsPrompt.Button_RT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_THROW"), leftSide);
				AddControlPrompt(ButtonsPrompt.Button_RB, LocalizedTextObject.GetLocalizedText("STR_FORMATION"), leftSide);	
			}
		}

		public void AddEasyLineoutDefenseControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_LT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_JUMP"), leftSide);
			}
		}

		// Add maul commands
		public void ShowMaulControls()
		{
			// The home team's HUD side sets leftSide, and the away team always uses the opposite
			// column; each human-controlled team gets its own push prompt.
			bool leftSide = true;
			
			if( PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == PELRILOR.Rugby.Menu.GameHudViewController.Side.RIGHT )
			{
				leftSide = false;
			}
			
			if(referee.HomeTeam.IsHumanControlled == true)
			{
				AddMaulPushControls(leftSide);	
			}
			
			if(referee.AwayTeam.IsHumanControlled == true)
			{
				AddMaulPushControls(!leftSide);	
			}
		}
		
		public void AddMaulPushControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_RStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_PUSH"), leftSide);
			}
		}

		public void AddMaulBindPlayerControls(bool leftSide)
		{
			// Drops the push prompt first; the bind button is LT when directional passing is on in
			// the options, otherwise Y.
			RemoveControlPrompt(ButtonsPrompt.Button_RStick, leftSide);
			
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				if(GameManager.Exists() && GameManager.GetInstance().GetGameOptions().UseDirectionalPassing)
				{
					AddControlPrompt(ButtonsPrompt.Button_LT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_BIND_PLAYER"), leftSide);
				}
				else
				{
					AddControlPrompt(ButtonsPrompt.Button_Y, LocalizedTextObject.GetLocalizedText("STR_PROMPT_BIND_PLAYER"), leftSide);
				}
			}
		}
			
		public void AddMaulPlayBallControls(bool leftSide)
		{
			// Removes push (RStick) and LT bind prompts from both sides before adding four play
			// prompts to this side without an empty check.
			RemoveControlPrompt(ButtonsPrompt.Button_RStick, leftSide);
			RemoveControlPrompt(ButtonsPrompt.Button_LT, leftSide);	
			RemoveControlPrompt(ButtonsPrompt.Button_RStick, !leftSide);
			RemoveControlPrompt(ButtonsPrompt.Button_LT, !leftSide);	

			AddControlPrompt(ButtonsPrompt.Button_RT, LocalizedTextObject.GetLocalizedText("STR_PROMPT_PASS"), leftSide);
			AddControlPrompt(ButtonsPrompt.Button_RB, LocalizedTextObject.GetLocalizedText("STR_SHORT_PASS"), leftSide);
			AddControlPrompt(ButtonsPrompt.Button_B, LocalizedTextObject.GetLocalizedText("STR_PROMPT_RUN"), leftSide);
			AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_PROMPT_KICK"), leftSide);
		}

		// Penalty quick start
		public void AddQuickPenaltyControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_PROMPT_TAKE_QUICK_PENALTY"), leftSide);
			}
		}

		// Throw in quick start
		public void AddQuickLineoutControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_PROMPT_QUICK_THROW"), leftSide);
			}
		}

		// Mark player or ball commands
		public void AddMarkControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_PROMPT_MARK_BALL"), leftSide);
			}
		}

		// Add kicking commands
		public void AddKicksPlaceBallControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				// Goes through QueueControlPrompt, so if a clear is pending these wait until after
				// it; otherwise they show immediately.
				QueueControlPrompt(ButtonsPrompt.Button_LStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_PLACE_BALL"), leftSide);
				QueueControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_PROMPT_CONFIRM"), leftSide);
			}
		}

		public void AddKicksKickBallPart1Controls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				// The empty check uses leftSide, but the aim prompt goes to the other column
				// (!leftSide), written directly into slot 3.
				int index = 3;
				AddControlPrompt(ButtonsPrompt.Button_LStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_AIM_KICK"), !leftSide, index);
			}
		}
		
		public void AddKickoffControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_LStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_AIM_KICK"), leftSide);
				AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_LONG_KICK"), leftSide);
				AddControlPrompt(ButtonsPrompt.Button_X, LocalizedTextObject.GetLocalizedText("STR_HIGH_KICK"), leftSide);
			}
		}

		public void AddPenaltyPuntControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_LStick, LocalizedTextObject.GetLocalizedText("STR_PROMPT_AIM_KICK"), leftSide);
				AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_PROMPT_KICK"), leftSide);
			}
		}

		// Add penalty commands
		public void AddPenaltyRunControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_PROMPT_KICK"), leftSide);
			}
		}	

		public void AddTryScoringControls(bool leftSide)
		{
			bool emptyControl = ValidateEmptyControl(leftSide);
			
			if(emptyControl == true)
			{
				AddControlPrompt(ButtonsPrompt.Button_A, LocalizedTextObject.GetLocalizedText("STR_SCORE_TRY_DIVE"), leftSide);
				AddControlPrompt(ButtonsPrompt.Button_X, LocalizedTextObject.GetLocalizedText("STR_SCORE_TRY_PLACE"), leftSide);
			}
		}

		// Helper functions

		public bool ValidateEmptyControl(bool leftSide)
		{
			bool empty = false;
			
			if(leftSide == true)
			{
				empty = !activeControlPromptLeft[0];
			}
			else
			{
				empty = !activeControlPromptRight[0];
			}
			
			return empty;
		}

		//
		// PELRILOR.Rugby.GameEvents.*.Event Handlers

		public void OnHalftime(Halftime eventData)
		{
			RemoveAllControlPrompt();
		}

		public void OnFulltime(Fulltime eventData)
		{
			RemoveAllControlPrompt();
		}

		public void OnExtratime(ExtraTime eventData)
		{
			RemoveAllControlPrompt();
		}

		// Open play
		public void OnBounceBall(BallBounce eventData)
		{
			// Bounces outside OpenPlay, such as during set pieces, leave the prompts in place.
			if(referee.State == Referee.GameState.OpenPlay)
			{
				RemoveAllControlPrompt();
			}
		}
		
		private void OnMaulEnded(MaulEnded eventData)
		{
			RemoveAllControlPrompt();
		}

		private void OnScrumEnded(ScrumEnded eventData)
		{
			RemoveAllControlPrompt();
		}

		private void OnRuckEnded(RuckEnd eventData)
		{
			RemoveAllControlPrompt();
		}

		/// <summary>
		/// Only PenaltyPunt and PenaltyRun add prompts, and only for a human-controlled team that
		/// has possession. The column is chosen from the home team's HUD side as in
		/// ShowMaulControls. Other states are ignored, and nothing is cleared here.
		/// </summary>
		private void OnChangeState(GameStateChange eventData)
		{
			switch(eventData.NewState)
			{	
			case Referee.GameState.PenaltyPunt:
				bool leftSide = true;
				
				if( PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == PELRILOR.Rugby.Menu.GameHudViewController.Side.RIGHT )
				{
					leftSide = false;
				}
				
				if(referee.HomeTeam.IsHumanControlled == true && referee.PossessionTeam == referee.HomeTeam)
				{
					AddPenaltyPuntControls(leftSide);
				}
				
				if(referee.AwayTeam.IsHumanControlled == true && referee.PossessionTeam == referee.AwayTeam)
				{
					AddPenaltyPuntControls(!leftSide);
				}
				
				break;
			case Referee.GameState.PenaltyRun:
				bool leftSide2 = true;
				
				if( PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == PELRILOR.Rugby.Menu.GameHudViewController.Side.RIGHT )
				{
					leftSide2 = false;
				}
				
				if(referee.HomeTeam.IsHumanControlled == true && referee.PossessionTeam == referee.HomeTeam)
				{
					AddPenaltyRunControls(leftSide2);
				}
				
				if(referee.AwayTeam.IsHumanControlled == true && referee.PossessionTeam == referee.AwayTeam)
				{
					AddPenaltyRunControls(!leftSide2);
				}

				break;
			}

		}
	}
}
