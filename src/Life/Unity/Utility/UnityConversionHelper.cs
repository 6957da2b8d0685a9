/*
 * Converts between Unity's Vector3 and the common Vector3F, and between Vector3F positions and
 * integer playfield tiles.
 */
using Common.Math;
using Life.Unity.Model;
using UnityEngine;

namespace Life.Unity.Utility
{
    public static class UnityConversionHelper
    {
        public static Vector3 CommonToUnity(Vector3F common)
        {
            return new Vector3(common.X, common.Y, common.Z);
        }

        public static Vector3F UnityToCommon(Vector3 unity)
        {
            return new Vector3F(unity.x, unity.y, unity.z);
        }

        public static ViewPlayfieldTile CommonToTile(Vector3F common)
        {
            return FloatToTile(common.X, common.Y, common.Z);
        }

        public static ViewPlayfieldTile FloatToTile(float x, float y, float z)
        {
            return new ViewPlayfieldTile(CommonXToTileX(x), CommonYToTileY(y), CommonZToTileZ(z));
        }

        /// <summary>
        /// Each axis rounds differently: x rounds up, y to the nearest integer and z down, so (1.2,
        /// 1.4, 1.8) becomes tile (2, 1, 1).
        /// </summary>
        public static int CommonXToTileX(float x)
        {
            return Mathf.CeilToInt(x);
        }
        public static int CommonYToTileY(float y)
        {
            return Mathf.RoundToInt(y);
        }
        public static int CommonZToTileZ(float z)
        {
            return Mathf.FloorToInt(z);
        }

        /// <summary>
        /// Converting back yields whole-number floats, so 1.2 on x becomes tile 2 and then 2.0; the
        /// round trip does not restore the original position.
        /// </summary>
        public static Vector3F TileToCommon(ViewPlayfieldTile tile)
        {
            return new Vector3F((float)tile.X, (float)tile.Y, (float)tile.Z);
        }
    }
}
