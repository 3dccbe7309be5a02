namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// An object the replay system records each frame and plays back: the ball, the players,
    /// their indicators and the cameras.
    /// </summary>
    public interface IRecordable
    {
        void StartRecording(int maxNumFrames, bool clear);

        void StopRecording();

        void StartPlayBack();

        void StopPlayBack();

        RecordableFrame GetFrameData(float deltaTime);

        void ApplyReplayFrame(RecordableFrame replayFrame);

        void InterpolateAndApply(float t, RecordableFrame frame1, RecordableFrame frame2);

        void PlaybackUpdate(RecordableFrame replayFrame);
    }
}
