/*
 * Describes one logo load or unload request: the asset, the target UITexture, which logo slot it
 * fills, a completion callback and its current processing state.
 */
namespace PELRILOR.Rugby
{
    public class LogoLoaderAction
    {
        public enum ActionType
        {
            Load,
            Unload
        }

        public enum LogoType
        {
            LeftFlag,
            RightFlag,
            Crest
        };


        public enum ProcessingState
        {
            InQueue,
            Loading,
            UnLoading,
            Complete
        };

        public ActionType actionType;
        public string AssetName;
        public UITexture uiTexture;
        public LogoType logoType;
        public System.Action callback;
        public ProcessingState state;
    }    
}
