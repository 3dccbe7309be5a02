/*
 * Wraps a TeamData for the menus, adding a user-controlled flag, an achievement flag and a
 * per-instance ID, with getters that fall back to placeholder strings or -1 when no TeamData is
 * set.
 */
namespace PELRILOR.Rugby {
    public class TeamUIData {
        public int mInstanceID;
        public bool mIsUserTeam;
        public bool mValidAchievement;

        public TeamData mData = null;

        public TeamUIData( TeamData data ) {
            mData = data;
            // A static counter shared by all instances gives each new object the next ID in
            // creation order, starting at 0.
            mInstanceID = currentID;
            currentID++;
        }

        static int currentID = 0;

        public void ToggleUserControlledTeam() {
            mIsUserTeam = !mIsUserTeam;
            // After a toggle the achievement flag always equals the user flag.
            mValidAchievement = mIsUserTeam;
        }

        public int GetInstanceID() {
            return mInstanceID;
        }

        public string GetTeamName() {
            if( mData != null ) {
                return mData.Name;
            }
            return "INVALID_TEAM";
        }

        public string GetAssetName() {
            if( mData != null ) {
                return mData.AssetName;
            }
            return "INVALID_ASSET_NAME";
        }

        public int GetTeamID() {
            if( mData != null ) {
                return mData.id;
            }
            return -1;
        }

        public int GetStadiumID() {
            if( mData != null ) {
                return mData.StadiumDataId;
            }
            return -1;
        }

        public int GetRating() {
            if( mData != null ) {
                return mData.Overall;
            }
            return -1;
        }
    }
}
