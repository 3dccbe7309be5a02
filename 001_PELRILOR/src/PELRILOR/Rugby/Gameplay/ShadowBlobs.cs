/*
 * Writes the ground positions of each non-null player and the ball into four shader matrices on
 * the shared material every LateUpdate, for that material's shader to read. The away team comes
 * first, then the home team, then the ball. Each entry takes the next slot of a cursor shared by
 * ProcessPlayer, SetPositionFloat and MatrixIndexIncrement. Only X and Z are stored, and suspended
 * players and a held ball are sent to Referee.HiddenPlayerPosition so they keep their slot. Slots
 * after the last entry are zeroed before upload.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {
    public class ShadowBlobs : MonoBehaviour {
        /// <summary>
        /// Four matrices of four rows each. A row holds two positions: X and Z in columns 0 and 1,
        /// then, on the second pass, in columns 2 and 3. That gives 32 slots in all.
        /// </summary>
        Matrix4x4[] dotPositions = new Matrix4x4[MeshArraySize];
        const int MeshGeneratedCount = 31;
        const int MeshQuadCount = 32;
        const int MeshVectorCount = 16;
        const int MeshArraySize = 4;
        const int MeshFloatCount = 64;
        const float MeshQuadSize = 1.0f;
        string[] dotNames = new string[MeshArraySize];
        MeshRenderer dotMesh;
        Material appliedMaterial;
        Referee gameReferee {
            get {
                return RugbyGame.GetInstance().Referee;
            }
        }

        void Start() {
            dotMesh = GetComponent<MeshRenderer>();
            appliedMaterial = dotMesh.sharedMaterial;
            MeshFilter filter = GetComponent<MeshFilter>();
            // Bounds as large as a float allows keep camera culling from hiding the mesh, wherever
            // the dots lie.
            filter.mesh.bounds = new Bounds(Vector3.zero, Vector3.one * float.MaxValue);

            for (int i = 0; i < MeshArraySize; ++i) {
                dotPositions[i] = Matrix4x4.zero;
                dotNames[i] = "_DotPositions" + i;
            }
        }

        void OnDestroy() {
            if (dotNames != null) {
                for (int i = 0; i < MeshArraySize; ++i) {
                    dotNames[i] = null;
                }
            }

            dotNames = null;
            dotPositions = null;
            dotMesh = null;
            appliedMaterial = null;
        }

        /// <summary>
        /// Writes one float into the current row. useZW picks columns 2 and 3 over 0 and 1, and
        /// useFirst picks the first of the pair, used for X, over the second, used for Z.
        /// </summary>
        void SetPositionFloat(int matrixIndex, int matrixSubIndex, float value, bool useZW, bool useFirst) {
            if (useZW) {
                if (useFirst) {
                    dotPositions[matrixIndex][matrixSubIndex, 2] = value;
                }
                else {
                    dotPositions[matrixIndex][matrixSubIndex, 3] = value;
                }
            }
            else {
                if (useFirst) {
                    dotPositions[matrixIndex][matrixSubIndex, 0] = value;
                }
                else {
                    dotPositions[matrixIndex][matrixSubIndex, 1] = value;
                }
            }
        }

        /// <summary>
        /// A null player is skipped without moving the cursor, so later entries shift down by one
        /// slot.
        /// </summary>
        void ProcessPlayer(Player player, ref bool useZW, ref int matrixIndex, ref int matrixSubIndex) {
            if (object.ReferenceEquals(player, null)) {
                return;
            }

            // Set the dots postion based on active status
            Vector3 position;
            if (player.IsSuspended) {
                position = Referee.HiddenPlayerPosition;
            }
            else {
                position = player.ShadowPosition;
            }

            SetPositionFloat(matrixIndex, matrixSubIndex, position.x, useZW, true);
            SetPositionFloat(matrixIndex, matrixSubIndex, position.z, useZW, false);

            MatrixIndexIncrement(ref useZW, ref matrixIndex, ref matrixSubIndex);
        }

        /// <summary>
        /// Advances row by row, then matrix by matrix, and after the fourth matrix returns to
        /// matrix 0 with useZW set. Example: entry 5 lands in matrix 1, row 1, columns 0 and 1, and
        /// entry 21 lands in matrix 1, row 1, columns 2 and 3.
        /// </summary>
        private void MatrixIndexIncrement(ref bool useZW, ref int matrixIndex, ref int matrixSubIndex) {
            matrixSubIndex++;
            if (matrixSubIndex > 3) {
                matrixSubIndex = 0;
                matrixIndex++;
                if (matrixIndex >= MeshArraySize) {
                    matrixIndex = 0;
                    useZW = true;
                }
            }
        }

        /// <summary> Update runs every frame. </summary>
        void LateUpdate() {
            // Make sure we have a mesh and not initialized stuff
            if (object.ReferenceEquals(dotMesh, null) ||
                object.ReferenceEquals(gameReferee, null) ||
                object.ReferenceEquals(gameReferee.AwayTeam.Players, null) ||
                object.ReferenceEquals(gameReferee.HomeTeam.Players, null)) {
                // Nothing is written until Start has found the renderer and a referee with both
                // team rosters exists.
                return;
            }

            bool useZW = false;
            int matrixIndex = 0;
            int matrixSubIndex = 0;

            // Time to set positions.
            for (int i = 0; i < gameReferee.AwayTeam.Players.Length; ++i) {
                Player player = gameReferee.AwayTeam.Players[i];
                ProcessPlayer(player, ref useZW, ref matrixIndex, ref matrixSubIndex);
            }

            for (int i = 0; i < gameReferee.HomeTeam.Players.Length; ++i) {
                Player player = gameReferee.HomeTeam.Players[i];
                ProcessPlayer(player, ref useZW, ref matrixIndex, ref matrixSubIndex);
            }

            // Set the ball's position
            Ball ball = gameReferee.Ball;
            if (!object.ReferenceEquals(ball, null)) {
                // Set the dots postion based on active status
                Vector3 position;
                if (ball.IsHeld) {
                    position = Referee.HiddenPlayerPosition;
                }
                else {
                    position = ball.Position;
                }

                SetPositionFloat(matrixIndex, matrixSubIndex, position.x, useZW, true);
                SetPositionFloat(matrixIndex, matrixSubIndex, position.z, useZW, false);

                MatrixIndexIncrement(ref useZW, ref matrixIndex, ref matrixSubIndex);
            }

            // Set the rest of the dot postions to zero
            for (int i = 0; i < MeshVectorCount; ++i) {
                SetPositionFloat(matrixIndex, matrixSubIndex, 0.0f, useZW, true);
                SetPositionFloat(matrixIndex, matrixSubIndex, 0.0f, useZW, false);

                matrixSubIndex++;
                if (matrixSubIndex > 3) {
                    matrixSubIndex = 0;
                    matrixIndex++;
                    if (matrixIndex >= MeshArraySize) {
                        matrixIndex = 0;
                        if (useZW) {
                            break;
                        }
                        else {
                            useZW = true;
                        }
                    }
                }
            }

            // Set the dot postions for this frame
            for (int i = 0; i < dotPositions.Length; ++i) {
                // Set on the shared material, so every renderer using that material sees the same
                // positions.
                appliedMaterial.SetMatrix(dotNames[i], dotPositions[i]);
            }
        }
    }
}
