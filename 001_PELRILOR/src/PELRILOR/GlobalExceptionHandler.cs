/*
 * Collects Error and Exception log messages from Unity's log callback and draws up to two of them
 * on screen, each with a repeat count. The callback is registered in Awake and removed in
 * OnDestroy. Each exception takes slot 0 and pushes the older entry down. Errors are shown only
 * when ShowErrors is set. Setting Clear resets every slot on the next Update.
 */
namespace PELRILOR
{
	using System;
	using UnityEngine;

	public class GlobalExceptionHandler : MonoBehaviour
	{
		private const int MaxExceptions = 2;

		public bool TreatErrorsAsExceptions = false;
		public bool ShowErrors = false;
		public bool Clear = false;

		private int exceptionCount = 0;
		private int errorCount = 0;
		/// <summary>
		/// These three arrays run in parallel by slot: slot 0 is drawn at the top and holds the
		/// newest entry.
		/// </summary>
		private string[] exceptions = new string[MaxExceptions];
		private int[] exceptionCounts = new int[MaxExceptions];
		private LogType[] exceptionTypes = new LogType[MaxExceptions];
		private Rect shapeRect = new Rect(0, 0, 100, 30);
		private GUIStyle style = new GUIStyle();

		private void Awake()
		{
			Application.RegisterLogCallback(new Application.LogCallback(HandleException));
			ClearMessages();
		}

		private void Update()
		{
			if(Clear) {
				Clear = false;
				ClearMessages();
			}
		}

		private void ClearMessages()
		{
			exceptionCount = 0;
			errorCount = 0;
			for(int i = 0; i < MaxExceptions; i++) {
				exceptions[i] = string.Empty;
				exceptionCounts[i] = 0;
				exceptionTypes[i] = LogType.Log;
			}
		}
		
		private void OnDestroy()
		{
			Application.RegisterLogCallback(null);
		}
		
		private string CreateMessageString(string condition, string stackTrace)
		{
			return condition + "\n" + stackTrace;
		}

		private void StoreMessage(int index, string message, LogType typeOfMessage)
		{
			if(index < 0 || index >= MaxExceptions) {
				return;
			}

			exceptions[index] = message;
			exceptionCounts[index] = 1;
			exceptionTypes[index] = typeOfMessage;
		}

		private void ShiftMessages(int fromIndex)
		{
			if(fromIndex < 0) {
				fromIndex = 0;
			}
			// Copies each slot from the one above it, working from the end, so the last slot's old
			// entry is lost. Slot fromIndex keeps its value until StoreMessage overwrites it. With
			// two slots, ShiftMessages(0) moves slot 0 into slot 1, and ShiftMessages(1) moves
			// nothing.
			for(int i = MaxExceptions - 1; i > fromIndex; i--) {
				int higherIndex = i - 1;
				exceptions[i] = exceptions[higherIndex];
				exceptionCounts[i] = exceptionCounts[higherIndex];
				exceptionTypes[i] = exceptionTypes[higherIndex];
			}
		}

		private bool UpdateExistingExceptions(string message, LogType typeOfMessage)
		{
			for(int i = 0; i < MaxExceptions; i++) {
				// A repeat must match both the type and the full text, stack trace included.
				// Cleared slots hold type Log, so they never match a tracked message.
				if(exceptionTypes[i] == typeOfMessage && exceptions[i] == message) {
					exceptionCounts[i]++;
					return true;
				}
			}

			return false;
		}

		private bool IsTrackedMessage(LogType typeOfMessage)
		{
			if(typeOfMessage == LogType.Error || typeOfMessage == LogType.Exception) {
				return true;
			}

			return false;
		}

		private void HandleException(string condition, string stackTrace, LogType typeOfMessage)
		{
			if(IsTrackedMessage(typeOfMessage) == false) {
				return;
			}

			string message = CreateMessageString(condition, stackTrace);
			
			if(UpdateExistingExceptions(message, typeOfMessage)) {
				return;
			}

			// Exceptions are counted and always placed at the top, whether or not errors are
			// shown.
			if(typeOfMessage == LogType.Exception) {
				exceptionCount++;
				ShiftMessages(0);
				StoreMessage(0, message, typeOfMessage);
			} else if (typeOfMessage == LogType.Error) {
				if(ShowErrors) {
					errorCount++;
					// An error goes to the top while no exception has been seen, or always when
					// TreatErrorsAsExceptions is set. After exactly one exception it goes below
					// that exception. After two or more it is counted but not stored.
					if(exceptionCount == 0 || TreatErrorsAsExceptions) {
						ShiftMessages(0);
						StoreMessage(0, message, typeOfMessage);
					} else if(exceptionCount == 1) {
						ShiftMessages(1);
						StoreMessage(1, message, typeOfMessage);
					}
				}
			}
		}

		private void OnGUI()
		{
			float indent = 50f;
			style.normal.textColor = Color.red;

			// A slot is drawn only when its count is above zero. The count sits 20 pixels left of
			// the message, at y 200 for slot 0 and y 450 for slot 1.
			if(exceptionCounts[0] > 0) {
				PELRILOR.Util.DrawOutline(new Rect(indent - 20, 200, 100, 30), exceptionCounts[0].ToString(), style, Color.black);
				PELRILOR.Util.DrawOutline(new Rect(indent, 200, 100, 30), exceptions[0], style, Color.black);
			}

			if(exceptionCounts[1] > 0) {
				PELRILOR.Util.DrawOutline(new Rect(indent - 20, 450, 100, 30), exceptionCounts[1].ToString(), style, Color.black);
				PELRILOR.Util.DrawOutline(new Rect(indent, 450, 100, 30), exceptions[1], style, Color.black);
			}
		}
	}
}
