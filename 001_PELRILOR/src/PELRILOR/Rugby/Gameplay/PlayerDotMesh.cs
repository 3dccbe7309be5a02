using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Draws minimap dots in a shader. Each dot is an x/y pair packed into matrix rows. Five
    /// matrices of four rows give 20 slots in columns 0-1 and 20 more in columns 2-3, 40 in total.
    /// </summary>
    public class PlayerDotMesh : MonoBehaviour
    {
        /// <summary>
        /// The number of "dot matrices" that supply the dot data to the GPU.  These are generally limited to 
        /// 4x4 matrices because that is the minimum required size.
        /// </summary>
        private const int MeshGeneratedCount = 35;
        /// <summary>
        /// The number of "quads" stored by the matrices.
        /// </summary>
        private const int MeshQuadCount = 40;
        /// <summary>
        /// The quad count will be halved, then divided by 4 components per vector.
        /// </summary>
        private const int MeshVectorCount = MeshQuadCount / 2;
        /// <summary>
        /// Since matrices are 4x4, the division to get the number of arrays needed is 4.
        /// </summary>
        private const int MeshArraySize = MeshVectorCount / 4;
        private const int MeshFloatCount = MeshVectorCount * 4;
        private const float MeshQuadSize = 1.0f;
        public float OffsetX = 0.0f;
        public bool SwapXY = true;
        public float ScaleX = 0.006f;
        public float ScaleY = -0.006f;
        public float OffsetY = -0.7f;
        private MeshRenderer dotMesh;
        private Material appliedMaterial;
        /// <summary>
        /// The positions of each matrix: adding a matrix allows more dot locations to be pushed to the GPU.
        /// </summary>
        private Matrix4x4[] dotPositions = new Matrix4x4[MeshArraySize];
        /// <summary>
        /// The list of names of the _DotPositions properties for each of the matrices.
        /// </summary>
        private string[] dotNames = new string[MeshArraySize];

        /// <summary>
        /// Looked up on every access, so the dots follow whichever referee the game currently has.
        /// </summary>
        private Referee gameReferee => RugbyGame.GetInstance().Referee;

        public void SetHomeColor(Color color)
        {
            if (dotMesh != null)
            {
                // This writes the shared material, so every renderer using it changes colour too.
                dotMesh.sharedMaterial.SetColor("_ColorTeam2", color);
            }
        }

        public void SetAwayColor(Color color)
        {
            if (dotMesh != null)
            {
                dotMesh.sharedMaterial.SetColor("_ColorTeam1", color);
            }
        }

        private void Start()
        {
            dotMesh = GetComponent<MeshRenderer>();
            appliedMaterial = dotMesh.sharedMaterial;

            MeshFilter meshFilter = GetComponent<MeshFilter>();
            // Reading meshFilter.mesh gives this object its own mesh copy, so the bounds change
            // leaves the asset alone.
            var mesh = meshFilter.mesh;

            // Because we are doing vertex displacement, the bounds will be wrong, and the mesh will be clipped off the screen.
            // Making the size really large will prevent this from happening.
            // we need to change the bounds to be much larger. We could be smarter here, but for literally one object...perfect!
            mesh.bounds = new Bounds(Vector3.zero, Vector3.one * float.MaxValue);

            // Loop thorugh all of the matrix indexes and initialise the list of names.
            // (We never actually change these names.)
            for (int index = 0; index < MeshArraySize; ++index)
            {
                // All slots start at zero until the first LateUpdate writes them.
                dotPositions[index] = Matrix4x4.zero;

                dotNames[index] = "_DotPositions" + index;
            }
        }

        private void OnDestroy()
        {
            if (!object.ReferenceEquals(dotNames, null))
            {
                for (int i = 0; i < MeshArraySize; ++i)
                {
                    dotNames[i] = null;
                }
            }

            dotNames = null;
            dotPositions = null;
            dotMesh = null;
            appliedMaterial = null;
        }

        /// <summary>
        /// Given an index into the matrix data, and the desired postion, set the position in the matrix for the GPU.
        /// </summary>
        private void SetPositionFloat(int matrixIndex, int matrixSubIndex, float value, bool useZW, bool useFirst)
        {
            if (useZW)
            {
                if (useFirst)
                {
                    dotPositions[matrixIndex][matrixSubIndex,2] = value;
                }
                else
                {
                    dotPositions[matrixIndex][matrixSubIndex, 3] = value;
                }
            }
            else if (useFirst)
            {
                dotPositions[matrixIndex][matrixSubIndex, 0] = value;
            }
            else
            {
                dotPositions[matrixIndex][matrixSubIndex, 1] = value;
            }
        }

        /// <summary>
        /// With SwapXY on, screen x comes from world z alone: z = 50 gives 0.006 * 50 + 0 = 0.3.
        /// </summary>
        private float ModifyX(float x, float y, float firstMultiple, float secondtMultiple)
        {
            return (ScaleX * (x * firstMultiple + y * secondtMultiple) + OffsetX);
        }

        /// <summary>
        /// With SwapXY on, screen y comes from world x alone: x = 10 gives -0.006 * 10 - 0.7 =
        /// -0.76.
        /// </summary>
        private float ModifyY(float x, float y, float firstMultiple, float secondtMultiple)
        {
            return (ScaleY * (y * firstMultiple + x * secondtMultiple) + OffsetY);
        }

        /// <summary>
        /// Positions beyond ±36.82 on x or ±69.15 on z count as off the pitch, and callers move
        /// them to the hidden position.
        /// </summary>
        private bool IsPositionOutsideStadium(Vector3 position)
        {
            if(Mathf.Abs(position.x) > 36.82f || 
               Mathf.Abs(position.z) > 69.15f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null player does not use a slot, so every later dot moves up by one. Suspended players
        /// keep their slot but are hidden.
        /// </summary>
        private void ProcessPlayer(Player player, float firstMultiple, float secondMultiple, ref bool useZW, ref int matrixIndex, ref int matrixSubIndex)
        {
            if(object.ReferenceEquals(player, null))
            {
                return;
            }

            // The shadow position is used here, while the controlled-player passes below use
            // Position.
            Vector3 position = player.ShadowPosition;

            if(player.IsSuspended || IsPositionOutsideStadium(position))
            {
                position = Referee.HiddenPlayerPosition;
            }

            SetPositionFloat(matrixIndex, matrixSubIndex, ModifyX(position.x, position.z, firstMultiple, secondMultiple), useZW, true);
            SetPositionFloat(matrixIndex, matrixSubIndex, ModifyY(position.x, position.z, firstMultiple, secondMultiple), useZW, false);

            MatrixIndexIncrement(ref useZW, ref matrixIndex, ref matrixSubIndex);
        }

        /// <summary>
        /// Slots fill row by row through all five matrices in columns 0-1, then start again at
        /// matrix 0 in columns 2-3.
        /// </summary>
        private void MatrixIndexIncrement(ref bool useZW, ref int matrixIndex, ref int matrixSubIndex)
        {
            matrixSubIndex++;

            if (matrixSubIndex > 3)
            {
                matrixSubIndex = 0;
                matrixIndex++;

                // If we are using the last matrix, we need to wrap around to the first matrix and use zw instead of xy (as each matrix has 4 xy and 4 zw).
                if (matrixIndex >= MeshArraySize)
                {
                    matrixIndex = 0;
                    useZW = true;
                }
            }
        }

        /// <summary>
        /// Runs after movement each frame. The slot order is away squad, home squad, ball, then up
        /// to four controlled home and four controlled away players. Any reordering changes which
        /// slot each dot uses.
        /// </summary>
        private void LateUpdate()
        {
            if(object.ReferenceEquals(dotMesh, null) || 
               object.ReferenceEquals(gameReferee, null) ||
               object.ReferenceEquals(gameReferee.AwayTeam.Players, null) ||
               object.ReferenceEquals(gameReferee.HomeTeam.Players, null))
            {
                return;
            }

            // SwapXY decides which world axis drives screen x. Exactly one of the two factors is
            // 1.
            float firstMultiple = (SwapXY ? 0.0f : 1.0f);
            float secondMultiple = (SwapXY ? 1.0f : 0.0f);

            bool useZW = false;
            int matrixIndex = 0;
            int matrixSubIndex = 0;

            for (int i = 0; i < gameReferee.AwayTeam.Players.Length; ++i)
            {
                Player player = gameReferee.AwayTeam.Players[i];

                ProcessPlayer(player, firstMultiple, secondMultiple, ref useZW, ref matrixIndex, ref matrixSubIndex);
            }

            for (int i = 0; i < gameReferee.HomeTeam.Players.Length; ++i)
            {
                Player player = gameReferee.HomeTeam.Players[i];

                ProcessPlayer(player, firstMultiple, secondMultiple, ref useZW, ref matrixIndex, ref matrixSubIndex);
            }

            Ball ball = gameReferee.Ball;

            if(!object.ReferenceEquals(ball, null))
            {
                Vector3 position = ball.Position;

                if(IsPositionOutsideStadium(position))
                {
                    position = Referee.HiddenPlayerPosition;
                }

                SetPositionFloat(matrixIndex, matrixSubIndex, ModifyX(position.x, position.z, firstMultiple, secondMultiple), useZW, true);
                SetPositionFloat(matrixIndex, matrixSubIndex, ModifyY(position.x, position.z, firstMultiple, secondMultiple), useZW, false);

                MatrixIndexIncrement(ref useZW, ref matrixIndex, ref matrixSubIndex);
            }

            // Players driven by controller indices 0-3 get an extra dot on top of their squad dot.
            for (int gameIndex = 0; gameIndex < 4; ++gameIndex)
            {
                GameControllerIndex gameControllerIndex = new GameControllerIndex(gameIndex);
                SystemControllerIndex systemIndex = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(gameControllerIndex);

                Player player = gameReferee.HomeTeam.TeamControllerManager.GetPlayerFromSystemControllerIndex(systemIndex);

                if (object.ReferenceEquals(player, null))
                {
                    continue;
                }

                Vector3 position = player.Position;

                if (IsPositionOutsideStadium(position))
                {
                    position = Referee.HiddenPlayerPosition;
                }

                SetPositionFloat(matrixIndex, matrixSubIndex, ModifyX(position.x, position.z, firstMultiple, secondMultiple), useZW, true);
                SetPositionFloat(matrixIndex, matrixSubIndex, ModifyY(position.x, position.z, firstMultiple, secondMultiple), useZW, false);

                MatrixIndexIncrement(ref useZW, ref matrixIndex, ref matrixSubIndex);
            }

            for (int gameIndex = 0; gameIndex < 4; ++gameIndex)
            {
                GameControllerIndex gameControllerIndex = new GameControllerIndex(gameIndex);
                SystemControllerIndex systemIndex = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(gameControllerIndex);

                Player player = gameReferee.AwayTeam.TeamControllerManager.GetPlayerFromSystemControllerIndex(systemIndex);

                if (object.ReferenceEquals(player, null))
                {
                    continue;
                }

                Vector3 position = player.Position;

                if (IsPositionOutsideStadium(position))
                {
                    position = Referee.HiddenPlayerPosition;
                }

                SetPositionFloat(matrixIndex, matrixSubIndex, ModifyX(position.x, position.z, firstMultiple, secondMultiple), useZW, true);
                SetPositionFloat(matrixIndex, matrixSubIndex, ModifyY(position.x, position.z, firstMultiple, secondMultiple), useZW, false);

                MatrixIndexIncrement(ref useZW, ref matrixIndex, ref matrixSubIndex);
            }

            // Pads up to MeshVectorCount more slots with the negated hidden position, written
            // without scaling. It stops early once the columns 2-3 pass has wrapped.
            for (int i = 0; i < MeshVectorCount; ++i)
            {
                SetPositionFloat(matrixIndex, matrixSubIndex, (-Referee.HiddenPlayerPosition.x), useZW, true);
                SetPositionFloat(matrixIndex, matrixSubIndex, (-Referee.HiddenPlayerPosition.z), useZW, false);

                matrixSubIndex++;

                if (matrixSubIndex > 3)
                {
                    matrixSubIndex = 0;
                    matrixIndex++;

                    if (matrixIndex >= MeshArraySize)
                    {
                        matrixIndex = 0;

                        if (useZW)
                        {
                            break;
                        }
                        else
                        {
                            useZW = true;
                        }
                    }
                }
            }

            // All five matrices are uploaded every frame, including slots left over from earlier
            // frames.
            for(int matrixArrayIndex = 0; matrixArrayIndex < dotPositions.Length; ++matrixArrayIndex)
            {
                appliedMaterial.SetMatrix(dotNames[matrixArrayIndex], dotPositions[matrixArrayIndex]);
            }
        }
    }
}
