/*
 * Singleton that keeps recent replay frames in a circular buffer and moves a cursor,
 * currentReplayFrame, through them. Init must run before any registration or recording, because it
 * creates the buffer and the recordable list. Each stored ReplayFrame holds one RecordableFrame
 * per registered recordable in list order, and every playback method pairs entry i of a frame with
 * recordables[i]. StoreReplayFrameFromRecordable adds one frame per call. Playback either
 * interpolates by elapsed time through Play or applies the frame under the cursor after stepping.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR;

namespace PELRILOR.Rugby.Gameplay
{
    public sealed class ReplaySystem
    {

        public class RecordableInfo
        {
            public RecordableInfo(IRecordable recordable)
            {
                this.Recordable = recordable;
            }

            public IRecordable Recordable { get; private set; }

            public float RecordTime { get; set; }

            public bool ShouldRecord { get; set; }
        }

        private int bufferSize;
        private List<RecordableInfo> recordables;
        private int numberOfRecordables;
        /// <summary>
        /// Cursor value last handed to the recordables by ApplyReplayFrame, so the same frame is
        /// not applied twice in a row.
        /// </summary>
        private int lastProcessedFrame;

        private CircularBuffer<ReplayFrame> replayBuffer;

        private int currentReplayFrame;

        /// <summary>
        /// Set by a step and cleared by UnlockInput, which allows one step per unlock.
        /// </summary>
        private bool inputLocked = false;

        private static ReplaySystem instance = null;

        public int CurrentReplayFrame
        {
						get{return currentReplayFrame;}
        }


        /// <summary>
        /// Cursor position counted from the oldest frame, for display. Before the buffer fills, the
        /// raw index is returned. Once it is full, with BufferSize 500 and Head 10, a cursor of 7
        /// gives 500 - (10 - 7) = 497, and a cursor of 300 with Tail 10 gives 290.
        /// </summary>
        public int CurrentReplayDisplayFrame
		{			
			get
			{
				if( TotalFrameCount < BufferSize )
				{
					return currentReplayFrame;

				}
				else if( currentReplayFrame <= replayBuffer.Head )
				{
					return replayBuffer.BufferSize - (replayBuffer.Head - currentReplayFrame);
				}

				return currentReplayFrame - replayBuffer.Tail;
			}
		}

        public int TotalFrameCount
        {
            get
            {
                return this.replayBuffer.Count;
            }
        }

        public int BufferSize
        {
            get { return bufferSize; }
        }

		public bool IsShowingReplay{
		get; set;
		}

        /// <summary>
        /// Private, so instances come only from CreateInstance.
        /// </summary>
        private ReplaySystem()
        {
            currentReplayFrame = 0;
            lastProcessedFrame = 0;
            numberOfRecordables = 0;
			IsShowingReplay = false;
        }

        public static ReplaySystem GetInstance()
        {
            return instance;
        }

        public static bool Exists()
        {
            return instance != null;
        }

        /// <summary>
        /// Does nothing if an instance exists, so a second call keeps the existing buffer.
        /// </summary>
        public static void CreateInstance()
        {
            if (instance == null)
            {
                instance = new ReplaySystem();
            }
        }

        public static void DestroyInstance()
        {
            if (instance != null)
            {
                instance.ReleaseResources();
            }
            
            instance = null;
        }

        /// <summary>
        /// maxNumRecordables only sets the list's starting capacity and does not cap registrations.
        /// </summary>
        public void Init(int maxNumFrameToRecord, int maxNumRecordables)
        {
            bufferSize = maxNumFrameToRecord;
            replayBuffer = new CircularBuffer<ReplayFrame>(bufferSize);
            recordables = new List<RecordableInfo>(maxNumRecordables);
        }

        public void ReleaseResources()
        {
            if (replayBuffer != null)
            {
                replayBuffer.Clear();
            }
            replayBuffer = null;

            if (null != recordables)
            {
                recordables.Clear();
            }
            recordables = null;
        }

        /// <summary>
        /// Matches by reference, so registering the same object twice adds nothing and returns the
        /// unchanged count. With startRecordingOnAdd, the new entry starts recording at once with
        /// clear true.
        /// </summary>
        public int RegisterRecordable(IRecordable recordable, bool startRecordingOnAdd)
        {
            RecordableInfo info = new RecordableInfo(recordable);
            
            bool recordableAlreadyExists = recordables.Exists((x) => x.Recordable == recordable);

            if (!recordableAlreadyExists)
            {
                recordables.Add(info);
                this.numberOfRecordables = recordables.Count;

                if (startRecordingOnAdd)
                {
                    StartRecording(info, true);
                }
            }
            
            return this.numberOfRecordables;

        }

        /// <summary>
        /// Removes the first entry holding this object and returns the new count; an unknown object
        /// leaves the list unchanged.
        /// </summary>
        public int DeregisterRecordable(IRecordable recordable)
        {
            for (int i = 0; i < recordables.Count; ++i)
            {
                if (recordables[i].Recordable == recordable)
                {
                    recordables.RemoveAt(i);
                    break;
                }
            }

            this.numberOfRecordables = recordables.Count;
            return this.numberOfRecordables;
        }

        public void StartRecording(bool clear)
        {
            // Start recording all recordables passed during register.
            for (int i = 0; i < this.numberOfRecordables; ++i)
            {
                StartRecording(recordables[i], clear);
            }
        }

        /// <summary>
        /// Passes clear through to the recordable and restarts its accumulated RecordTime at zero.
        /// </summary>
        public void StartRecording(RecordableInfo recordableObject, bool clear)
        {
            recordableObject.Recordable.StartRecording(bufferSize, clear);
            recordableObject.RecordTime = 0.0f;
        }

        public void StopRecording()
        {
            for (int i = 0; i < this.numberOfRecordables; ++i)
            {
                StopRecording(recordables[i]);
            }
        }

        public void StopRecording(RecordableInfo recordableObject)
        {
            recordableObject.Recordable.StopRecording();
        }

        /// <summary>
        /// Gives each recordable its entry in the frame under the cursor. The loop stops at the
        /// shorter of the recordable list and that frame's entries.
        /// </summary>
        public void PlaybackUpdate()
        {
            for (int i = 0; i < this.numberOfRecordables && i < GetLastFrame().Recordables.Count; ++i)
            {
                recordables[i].Recordable.PlaybackUpdate(GetLastFrame().Recordables[i]);
            }
        }

        /// <summary>
        /// Does nothing when the cursor has not moved since the last apply.
        /// </summary>
        public void ApplyReplayFrame()
        {
            if (lastProcessedFrame != currentReplayFrame)
            {
                for (int i = 0; i < this.numberOfRecordables && i < GetLastFrame().Recordables.Count; ++i)
                {
                    recordables[i].Recordable.ApplyReplayFrame(GetLastFrame().Recordables[i]);
                }
                lastProcessedFrame = currentReplayFrame;
            }
        }

        /// <summary>
        /// t is the fraction of the way from frame1 to frame2, as computed by Play; an index
        /// missing from the list or from either frame is skipped.
        /// </summary>
        public void InterpolateAndApply(float t, ReplayFrame frame1, ReplayFrame frame2)
        {
            for (int i = 0; i < this.numberOfRecordables; ++i)
            {
                if (i >= recordables.Count)
                    continue;
                if (i >= frame1.Recordables.Count)
                    continue;
                if (i >= frame2.Recordables.Count)
                    continue;

                recordables[i].Recordable.InterpolateAndApply(t, frame1.Recordables[i], frame2.Recordables[i]);
            }
        }

        /// <summary>
        /// Each recordable's RecordTime grows by the DeltaTime its own frame reports rather than by
        /// the argument, and the running total is written back into that frame. The ReplayFrame is
        /// stamped with Time.time, which the manager's end-marker test compares.
        /// </summary>
        public void StoreReplayFrameFromRecordable(float deltaTime)
        {
            ReplayFrame replayFrame = new ReplayFrame(deltaTime, Time.time);
            
            for (int i = 0; i < this.numberOfRecordables; ++i)
            {
                if (recordables[i] == null)
                {
                    recordables.RemoveAt(i);
                    continue;
                }

                RecordableFrame recordableFrame = recordables[i].Recordable.GetFrameData(deltaTime);
                recordables[i].RecordTime += recordableFrame.DeltaTime;
                recordableFrame.RecordTime = recordables[i].RecordTime;

                replayFrame.Recordables.Add(recordableFrame);
            }

            this.Add(replayFrame);
        }

        public void StartPlayback()
        {
            for (int i = 0; i < this.numberOfRecordables; ++i)
            {
                recordables[i].Recordable.StartPlayBack();
            }
        }

        public void StopPlayback()
        {
            for (int i = 0; i < this.numberOfRecordables; ++i)
            {
                recordables[i].Recordable.StopPlayBack();
            }
        }

        /// <summary>
        /// The cursor takes Head as read before the add, so during recording it follows the newest
        /// additions.
        /// </summary>
        public void Add(ReplayFrame frame)
        {
            currentReplayFrame = replayBuffer.Head;
            replayBuffer.Add(frame);
        }

        /// <summary>
        /// Moves forward unless already at Head, and wraps to 0 when the index reaches Count.
        /// </summary>
        public void NextFrame()
        {
            if (currentReplayFrame != replayBuffer.Head)
            {
                ++currentReplayFrame;
            }
            if (currentReplayFrame >= replayBuffer.Count)
            {
                currentReplayFrame = 0;
            }
        }

        /// <summary>
        /// Applies the same rule as NextFrame to a given index without moving the cursor; at Head
        /// it returns Head.
        /// </summary>
        public int NextFrameIndex(int index)
        {
            if (index != replayBuffer.Head)
            {
                ++index;
            }
            if (index >= replayBuffer.Count)
            {
                index = 0;
            }

            return index;
        }

        /// <summary>
        /// Walks forward from startFrame, adding each following frame's DeltaTime until the next
        /// one would pass elapsed, then interpolates within that interval. With 0.02 s frames and
        /// elapsed 0.05, the walk stops two frames on at 0.04, giving t = (0.05 - 0.04) / 0.02 =
        /// 0.5. The cursor is left on the earlier frame of the pair.
        /// </summary>
        public void Play(int startFrame, float elapsed)
        {
            int startFrameIndex = startFrame;
            ReplayFrame startReplayFrame = GetFrame(startFrameIndex);
            int endFrameIndex = NextFrameIndex(startFrameIndex);
            ReplayFrame endReplayFrame = GetFrame(endFrameIndex);
            float currentTime = 0;

            // The end frame's DeltaTime is used because it is the time from the start frame to it.
            while (currentTime + endReplayFrame.DeltaTime < elapsed)
            {
                currentTime += endReplayFrame.DeltaTime;

                startFrameIndex = endFrameIndex;
                startReplayFrame = GetFrame(startFrameIndex);

                endFrameIndex = NextFrameIndex(endFrameIndex);
                endReplayFrame = GetFrame(endFrameIndex);
            }

            currentReplayFrame = startFrameIndex;
            float t = (elapsed - currentTime) / endReplayFrame.DeltaTime;

            InterpolateAndApply(t, startReplayFrame, endReplayFrame);
        }

        /// <summary>
        /// Moves back unless already at Tail, and wraps to the last index when it drops below 0.
        /// </summary>
        public void PreviousFrame()
        {
            if (currentReplayFrame != replayBuffer.Tail)
            {
                --currentReplayFrame;
            }
            if (currentReplayFrame < 0)
            {
                currentReplayFrame = replayBuffer.Count - 1;
            }
        }

        /// <summary>
        /// One step per unlock: further calls do nothing until UnlockInput runs.
        /// </summary>
        public void StepNextFrame()
        {
            if (!inputLocked)
            {
                inputLocked = true;
                this.NextFrame();
            }
        }

        public void StepPreviousFrame()
        {
            if (!inputLocked)
            {
                inputLocked = true;
                this.PreviousFrame();
            }
        }

        public void UnlockInput()
        {
            if (inputLocked)
            {
                inputLocked = false;
            }
        }

        /// <summary>
        /// Returns the frame under the cursor, which is not necessarily the newest one stored.
        /// </summary>
        public ReplayFrame GetLastFrame()
        {
            return replayBuffer.GetEntryAtIndex(currentReplayFrame);
        }

        public ReplayFrame GetFrame(int frame)
        {
            return replayBuffer.GetEntryAtIndex(frame);
        }

        /// <summary>
        /// Returns Head, the index AdvanceToLastFrame moves the cursor to.
        /// </summary>
        public int GetLastFrameNumber()
        {
            return replayBuffer.Head;
        }

        public void AdvanceToLastFrame()
        {
            currentReplayFrame = replayBuffer.Head;
        }

        public void GoToFirstFrame()
        {
            currentReplayFrame = replayBuffer.Tail;
        }

        /// <summary>
        /// Starts at frameIndex and steps back, summing each visited frame's DeltaTime, until the
        /// sum reaches time or Tail is reached; the loop runs at most Count times. For example,
        /// with 0.02 s frames and time 3, the 150th frame brings the sum to about 3, so the cursor
        /// ends roughly 149 frames before frameIndex.
        /// </summary>
        public void GoBackInTime(float time, int frameIndex)
        {
            float totalTime = 0.0f;

            currentReplayFrame = frameIndex;

            for (int i = 0; i < replayBuffer.Count; i++)
            {
                ReplayFrame frame = this.GetFrame(this.currentReplayFrame);

                totalTime += frame.DeltaTime;

                if (totalTime < time)
                {
                    if (currentReplayFrame != replayBuffer.Tail)
                    {
                        this.PreviousFrame();
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        public bool IsEmpty()
        {
            return replayBuffer.Count <= 0;
        }


    }
}
