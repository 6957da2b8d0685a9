/*
 * Builds Unity GameObjects that hold flat, half-transparent quad meshes for playfield areas. Each
 * object is parented under one shared container and named from a shared counter. Each method works
 * on an X/Z rectangle, taken either from the bounds of the given vertices or from given min/max
 * corners. It walks that rectangle in cells and emits four vertices, four UVs, four colours and
 * two triangles per cell, passing every corner through UnityConfig.IsometricTransform and
 * UnityConversionHelper.CommonToUnity before filling a Mesh. The tiling methods cut cells at UV
 * tile boundaries; CreateFlatMeshCorners also moves each cell's UVs into an atlas cell chosen by
 * which edges the cell touches, using a table filled on its first call.
 */
using Common.Math;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Life.Unity.Application;
using Life.Unity.Utility;
using UnityEngine;

namespace Life.Unity.Model
{
	/// <summary>
	/// A Unity-specific factory for creating objects representing basic 
	/// playfield components.
	/// </summary>
	public static class UnityPlayfieldRepresentationFactory
	{
		#region Fields

		/// <summary>
		/// Parent of every object these methods create. It is created during type initialization,
		/// so it already exists when any factory method first parents a new object under it.
		/// </summary>
		private static readonly GameObject containerGameObject = new GameObject("Playfield");

		/// <summary>
		/// Shared by all four factory methods. Each call increments it once and puts the new value
		/// in the "Map_N" name, so the first object is Map_1.
		/// </summary>
		private static int number = 0;
		#endregion
		#region Methods

        /// <summary>
        /// Tiles the X/Z bounds of vertices with quads cut at UV tile boundaries and returns a new
        /// object with a MeshFilter and a MeshRenderer using material. Only X and Z of the input
        /// are read. An empty sequence leaves min.Z above max.Z, so the outer loop never runs and
        /// the mesh stays empty.
        /// </summary>
        public static GameObject CreateFlatMesh(IEnumerable<Vector3F> vertices, Vector3F UVOrigin, Material material, Vector3F UVElement)
        {
			
            IsometricTransformation transformation = UnityConfig.IsometricTransform;
            // The bounds start at the opposite extremes so the first vertex replaces all four of
            // them.
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minZ = float.MaxValue;
            float maxZ = float.MinValue;
            // Compute the bounds

            foreach (Vector3F vertex in vertices)
            {
                if (vertex.X > maxX) maxX = vertex.X;
                if (vertex.X < minX) minX = vertex.X;
                if (vertex.Z > maxZ) maxZ = vertex.Z;
                if (vertex.Z < minZ) minZ = vertex.Z;
            }

            // Introduce a minimal offset
            Vector3F min = new Vector3F(minX - 1f, 0, minZ);
            // Together with min, this widens the area by one unit toward negative X and positive
            // Z. For example, vertices spanning X 0..2 and Z 0..2 give a walk over X -1..2 and Z
            // 0..3.
            Vector3F max = new Vector3F(maxX, 0, maxZ + 1f);
         
            // Introduce scaling
            IsometricTransformation scaler = new IsometricTransformation(1f, 1f);
            // UV post-processing applied after scaler.Transform: X is halved, and Y is quartered
            // and lifted by 0.25, so a Y in 0..1 lands in 0.25..0.5. Z is zeroed because only X
            // and Y become the 2D texture coordinate.
            Vector3F scale = new Vector3F(0.5f, 0.25f, 0);
            Vector3F translate = new Vector3F(0, 0.25f, 0);

            // Generate the mesh
            Mesh mesh = new Mesh();
            // The MeshFilter is given the same Mesh instance that is filled at the end, so
            // assigning the arrays later changes what the filter shows.
            GameObject result = new GameObject("Map_" + (number = ++number));
            result.transform.parent = containerGameObject.transform;
            result.AddComponent<MeshFilter>().mesh = mesh;
            result.AddComponent<MeshRenderer>();
            // Initialize lists
            List<Vector3> verts = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            List<Color> colors = new List<Color>();
			
			//top to bottom
            for (float y = min.Z; y <= max.Z; )
            {
                //stepSizeV = the width of this section
                float stepSizeV = MathFunctions.Abs(MathFunctions.Fractional((UVOrigin.Z - y) / UVElement.Z));
                // A zero fraction means y sits on a tile boundary. Using 1 gives a full tile row
                // instead of a zero-height row, which would leave deltaVertical at 0 so that y
                // never advanced.
                if (MathFunctions.AreEqual(0f, stepSizeV))
                {
                    stepSizeV = 1;
                }
                // Row height is the distance from y to the next UV boundary along Z. For example,
                // with UVOrigin.Z = 0, UVElement.Z = 2 and y = -1.5: (0 + 1.5) / 2 = 0.75, so the
                // row is 1.5 tall and y lands on the boundary at 0. The next row there is a full 2
                // tall.
                float deltaVertical = (float)(UVElement.Z * stepSizeV);
                // Fraction of this row that fits before max.Z, capped at 1. It shortens the last
                // row's quads and its V range, and a value near 0 ends the row in the inner loop.
                float nextWidth = Math.Min(1, (max.Z-y) / deltaVertical);
				
				//left to right
                for (float x = min.X; x <= max.X;)
                {
                    //stepSizeU = the width of this section
                    int currentVert = verts.Count;
                    // Fraction of the current UV tile already behind x along X. Zero is kept here,
                    // because deltaHorizontal uses 1 - stepSizeU and so already yields a full
                    // tile.
                    float stepSizeU = MathFunctions.Abs(MathFunctions.Fractional((UVOrigin.X + x) / UVElement.X));
                    // Distance from x to the next tile boundary along X. For example, with
                    // UVOrigin.X = 0, UVElement.X = 1 and x = 0.5, stepSizeU is 0.5 and the
                    // distance is 0.5.
                    float deltaHorizontal = UVElement.X * (1 - stepSizeU);
                    // Room left before max.X, measured in units of that distance and capped at 1.
                    float nextHeight = Math.Min(1, (max.X - x) / deltaHorizontal);
                    // No room is left in X or in Z, so this row is done. When x lands exactly on
                    // max.X, the row ends here rather than through the loop's x <= max.X test.
                    if(MathFunctions.AreEqual(0f, Math.Min(nextHeight,nextWidth)))
                    {
                        break;
                    }
                    // quadHeight is the tile-relative U where the quad ends, clamped to the tile
                    // edge at 1, and quadWidth turns the span from stepSizeU to that end into
                    // world units. Continuing the example: quadHeight = min(1, 0.5 + 1) = 1 and
                    // quadWidth = 1 * |0.5 - 1| = 0.5, so x moves to 1.0.
                    float quadHeight = Mathf.Min(1, stepSizeU + nextHeight);
                    float quadWidth = UVElement.X * Mathf.Abs(stepSizeU - quadHeight);


					// Create new vertices
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x, 0, y + nextWidth * deltaVertical))));
					// Corners are added as (x, top), (x + quadWidth, top), (x, y), (x + quadWidth,
					// y). The UV list, the colour list and the triangle indices below all assume
					// this order.
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x + quadWidth, 0, y + nextWidth * deltaVertical))));
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x, 0, y))));
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x + quadWidth, 0, y))));

                    // Create new uvs
                    Vector3F uv = scaler.Transform(new Vector3F(stepSizeU, 0, nextWidth));
                    // U runs from stepSizeU to the quad's end inside the tile, which is the same
                    // span used for quadWidth, so texture and geometry stay in step. V runs from 1
                    // - stepSizeV at y up to nextWidth at the top edge.
                    Vector3F uv1 = scaler.Transform(new Vector3F(stepSizeU + Mathf.Abs(stepSizeU - quadHeight), 0, nextWidth));
                    Vector3F uv2 = scaler.Transform(new Vector3F(stepSizeU, 0, 1 - stepSizeV));
                    Vector3F uv3 = scaler.Transform(new Vector3F(stepSizeU + Mathf.Abs(stepSizeU - quadHeight), 0, 1 - stepSizeV));
                    uv = new Vector3F(uv.X * scale.X, uv.Y * scale.Y, uv.Z * scale.Z) + translate;
					uv1 = new Vector3F(uv1.X * scale.X, uv1.Y * scale.Y, uv1.Z * scale.Z) + translate;
                    uv2 = new Vector3F(uv2.X * scale.X, uv2.Y * scale.Y, uv2.Z * scale.Z) + translate;
                    uv3 = new Vector3F(uv3.X * scale.X, uv3.Y * scale.Y, uv3.Z * scale.Z) + translate;
                    uvs.Add(new UnityEngine.Vector2(uv.X, uv.Y));
                    uvs.Add(new UnityEngine.Vector2(uv1.X, uv1.Y));
                    uvs.Add(new UnityEngine.Vector2(uv2.X, uv2.Y));
                    uvs.Add(new UnityEngine.Vector2(uv3.X, uv3.Y));

                    // Create new triangles
                    triangles.Add(currentVert + 0);
                    // The two triangles share the edge between corners 1 and 2 and wind the same
                    // way in the X/Z plane, so together they cover the quad with one facing.
                    triangles.Add(currentVert + 1);
                    triangles.Add(currentVert + 2);

                    triangles.Add(currentVert + 2);
                    triangles.Add(currentVert + 1);
                    triangles.Add(currentVert + 3);

                    // Initialize colors
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    // One colour per vertex keeps colors the same length as verts, which
                    // Mesh.colors requires.
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    // Moves x to the quad's end, which is the next tile boundary or the clamped
                    // edge.
                    x += quadWidth;
                }
                // y advances by the full row height even when nextWidth shortened this row, which
                // puts y past max.Z and ends the outer loop.
                y += deltaVertical;
            }

            // Commit the mesh
            mesh.vertices = verts.ToArray();
            mesh.uv = uvs.ToArray();
            // Assigned after the vertices because Unity rejects triangle indices that exceed the
            // vertex count already on the mesh.
            mesh.triangles = triangles.ToArray();
            mesh.colors = colors.ToArray();
            // Runs after every array is set, since it reorders the vertex and index data together.
            mesh.Optimize();

            // Assign the material
            UnityGameObjectHelper.FindComponent<MeshRenderer>(result, true).material = material;
            return result;
        }

        #region Ground
        private enum MapGroundSide 
        {
            Left, Right, Up, Down
        }
        /// <summary>
        /// Atlas offsets keyed by the quadrant bit mask built in CreateFlatMeshCorners. The table is
        /// filled once on the first call.
        /// </summary>
        private static Dictionary<ushort, Vector2> groundUVs;
        #endregion


        // Factory Method
		public static GameObject CreateFlatMeshCorners(IEnumerable<Vector3F> vertices, Vector3F UVOrigin, Material material, Vector3F UVElement)
		{
			if (groundUVs == null) {
				// Decoding the bits set below: U offsets 0, .25 and .5 serve the first, inner and
				// last column, and V offsets .25, .125 and 0 serve the row at max.Z - 1, the inner
				// rows and the row at min.Z. The .75 column takes every mask in which both X bits
				// or both Z bits are clear, meaning areas one cell wide or one cell tall.
				groundUVs = new Dictionary<ushort, Vector2> ();
				
                // The keys are decimal (010 is 10 in C#, not octal). Every mask from 0 to 15 is
                // present; strip ends (1, 2, 4, 8) reuse the strip middle pieces.
                groundUVs.Add(010, new Vector2(0f, .25f));
                groundUVs.Add(011, new Vector2(.25f, .25f));
                groundUVs.Add(009, new Vector2(.5f, .25f));
                groundUVs.Add(000, new Vector2(.75f, 0f));
                
                groundUVs.Add(014, new Vector2(0f, .125f));
                groundUVs.Add(015, new Vector2(.25f, .125f));
                groundUVs.Add(013, new Vector2(.5f, .125f));
                groundUVs.Add(012, new Vector2(.75f, -1/4f));
                
                groundUVs.Add(006, new Vector2(0f, 0f));
                groundUVs.Add(007, new Vector2(.25f, 0f));
                groundUVs.Add(005, new Vector2(.5f, 0f));
                groundUVs.Add(003, new Vector2(.75f, -1/2f));
                
                groundUVs.Add(001, groundUVs[003]);
                groundUVs.Add(002, groundUVs[003]);
                groundUVs.Add(004, groundUVs[012]);
                groundUVs.Add(008, groundUVs[012]);
                
			}

            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minZ = float.MaxValue;
            float maxZ = float.MinValue;
            // Compute the bounds
            foreach (Vector3F vertex in vertices)
            {
                if (vertex.X > maxX) maxX = vertex.X;
                if (vertex.X < minX) minX = vertex.X;
                if (vertex.Z > maxZ) maxZ = vertex.Z;
                if (vertex.Z < minZ) minZ = vertex.Z;
            }
            // Introduce a minimal offset
            Vector3F min = new Vector3F(minX - 1, 0, minZ);
            // This is the same one-unit widening as in CreateFlatMesh. The quadrant tests below
            // compare against these widened edges, so min.X is the first column tested and max.X -
            // 1 the last.
            Vector3F max = new Vector3F(maxX, 0, maxZ + 1);

            IsometricTransformation transformation = UnityConfig.IsometricTransform;
            // Introduce scaling
            IsometricTransformation scaler = new IsometricTransformation(1f, 1f);
            Vector3F scale = new Vector3F(0.5f, 0.25f, 0);
            Vector3F translate = new Vector3F(0, 0.25f, 0);

            // Generate the mesh
            Mesh mesh = new Mesh();
            GameObject result = new GameObject("Map_" + (number = ++number));
            result.transform.parent = containerGameObject.transform;
            result.AddComponent<MeshFilter>().mesh = mesh;
            result.AddComponent<MeshRenderer>();
            // Initialize lists
            List<Vector3> verts = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            List<Color> colors = new List<Color>();
            //top to bottom
            for (float y = min.Z; y <= max.Z; )
            {
                //stepSizeV = the width of this section
                float stepSizeV = MathFunctions.Abs(MathFunctions.Fractional((UVOrigin.Z - y) / UVElement.Z));
                if (MathFunctions.AreEqual(0f, stepSizeV))
                {
                    stepSizeV = 1;
                }
                float deltaVertical = (float)(UVElement.Z * stepSizeV);
                float nextWidth = Math.Min(1, (max.Z - y) / deltaVertical);

                //left to right
                for (float x = min.X; x <= max.X;)
                {
                    // Builds the atlas key. Bit 0 is set when x is not the first column, bit 1
                    // when it is not the column at max.X - 1, bit 2 when y is not the row at max.Z
                    // - 1, and bit 3 when y is not the row at min.Z. The tests use exact float
                    // equality, so they match only when steps land exactly on these values, as
                    // with whole-unit tiles. For example, a 3×3 area gives 10, 11 and 9 on the row
                    // at max.Z - 1, and 15 in the centre.
                    ushort quadrant = 0;
                    if (x != min.X)
                        quadrant |= 1 << 0;
                    if (x != max.X - 1)
                        quadrant |= 1 << 1;
                    if (y != max.Z - 1)
                        quadrant |= 1 << 2;
                    if (y != min.Z)
                        quadrant |= 1 << 3;


                    //stepSizeU = the width of this section
                    int currentVert = verts.Count;
                    float stepSizeU = MathFunctions.Abs(MathFunctions.Fractional((UVOrigin.X - x) / UVElement.X));
                    if (MathFunctions.AreEqual(0f, stepSizeU))
                    {
                        stepSizeU = 1;
                    }
					// Columns follow the same rule as rows: each step runs to the next UV
					// boundary, and a zero fraction becomes a full tile so that x always advances.
					float deltaHorizontal = (float)(UVElement.X * stepSizeU);
					float nextHeight = Math.Min(1f, (max.X - x) / deltaHorizontal);
                    // With whole-unit steps this fires at x = max.X and on the row at y = max.Z,
                    // so those cells never emit a quad. That is why max.X - 1 and max.Z - 1 are
                    // the last drawn column and row.
                    if (MathFunctions.AreEqual(0f, Math.Min(nextHeight, nextWidth)))
                    {
                        break;
                    }
					// Create new vertices
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x, 0, y + nextWidth * deltaVertical))));
					// The quad's width is the column step shortened by nextHeight at max.X.
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x + nextHeight * deltaHorizontal, 0, y + nextWidth * deltaVertical))));
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x, 0, y))));
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x + nextHeight * deltaHorizontal, 0, y))));

                    // Create new uvs
					Vector3F uv = scaler.Transform(new Vector3F(1f-stepSizeU, 0, nextWidth));
					// U spans 1 - stepSizeU to nextHeight inside the tile, and V spans 1 -
					// stepSizeV to nextWidth, before the shared scale and translate.
					Vector3F uv1 = scaler.Transform(new Vector3F(nextHeight, 0f, nextWidth));
					Vector3F uv2 = scaler.Transform(new Vector3F(1f-stepSizeU, 0, 1 - stepSizeV));
					Vector3F uv3 = scaler.Transform(new Vector3F(nextHeight, 0, 1 - stepSizeV));
                    uv = new Vector3F(uv.X * scale.X, uv.Y * scale.Y, uv.Z * scale.Z) + translate;
					uv1 = new Vector3F(uv1.X * scale.X, uv1.Y * scale.Y, uv1.Z * scale.Z) + translate;
                    uv2 = new Vector3F(uv2.X * scale.X, uv2.Y * scale.Y, uv2.Z * scale.Z) + translate;
                    uv3 = new Vector3F(uv3.X * scale.X, uv3.Y * scale.Y, uv3.Z * scale.Z) + translate;
                    // The tile UV is shrunk to a quarter and shifted by the atlas offset for this
                    // cell's mask, so each cell samples its own part of the texture. The mask
                    // never exceeds 15 and all sixteen keys exist, so the lookup cannot miss; for
                    // example, mask 15 adds (.25, .125) to each corner.
                    uvs.Add(new UnityEngine.Vector2(uv.X, uv.Y) * 0.25f + groundUVs[quadrant]);
                    uvs.Add(new UnityEngine.Vector2(uv1.X, uv1.Y) * 0.25f + groundUVs[quadrant]);
                    uvs.Add(new UnityEngine.Vector2(uv2.X, uv2.Y) * 0.25f + groundUVs[quadrant]);
                    uvs.Add(new UnityEngine.Vector2(uv3.X, uv3.Y) * 0.25f + groundUVs[quadrant]);

                    // Create new triangles
                    triangles.Add(currentVert + 0);
                    triangles.Add(currentVert + 1);
                    triangles.Add(currentVert + 2);

                    triangles.Add(currentVert + 2);
                    triangles.Add(currentVert + 1);
                    triangles.Add(currentVert + 3);

                    // Initialize colors
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    // x advances by the full step, not the clamped width, so on the last column x
                    // passes max.X and the inner loop ends.
                    x += deltaHorizontal;
                }
                y += deltaVertical;
            }

            // Commit the mesh
            mesh.vertices = verts.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.colors = colors.ToArray();
            mesh.Optimize();

            // Assign the material
            UnityGameObjectHelper.FindComponent<MeshRenderer>(result, true).material = material;

			// Assign the trigger
			BoxCollider trigger = result.AddComponent<BoxCollider> ();
			// A trigger collider reports overlaps to scripts without blocking physics movement.
			trigger.isTrigger = true;

            return result;
        }

        // Factory Method
        public static GameObject CreateLineBox(IEnumerable<Vector3F> vertices, Vector3F UVOrigin, Material material, Vector3F UVElement)
        {
            // Builds a flat frame. It pads the widened bounds by depth on every side, cuts the
            // result into a 3×3 grid at 20% and 80% of each span, and emits the eight border cells
            // while skipping the centre one.
            IsometricTransformation transformation = UnityConfig.IsometricTransform;
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minZ = float.MaxValue;
            float maxZ = float.MinValue;
            // Compute the bounds
            foreach (Vector3F vertex in vertices)
            {
                if (vertex.X > maxX) maxX = vertex.X;
                if (vertex.X < minX) minX = vertex.X;
                if (vertex.Z > maxZ) maxZ = vertex.Z;
                if (vertex.Z < minZ) minZ = vertex.Z;
            }

			// Fractions of the padded span where the frame's inner edge sits. They double as the
			// matching texture positions in uvsamples.
			float inset = .2f;
			float outset = .8f;

            // Introduce a minimal offset
            Vector3F min = new Vector3F(minX - 1f, 0, minZ);
            Vector3F max = new Vector3F(maxX, 0, maxZ + 1f);
            // Padding added on all four sides after the one-unit widening. For example, bounds X
            // 0..2 and Z 0..2 first become X -1..2 and Z 0..3, then X -1.5..2.5 and Z -0.5..3.5.
            float depth = .5f;

            min.X = min.X - depth;
            min.Z = min.Z - depth;
            max.X = max.X + depth;
            max.Z = max.Z + depth;

            // Inner corners at 20% and 80% of each padded span. Continuing the example, with a
            // span of 4 on both axes, the inner rectangle is X -0.7..1.7 and Z 0.3..2.7.
            Vector2 topright = new Vector2(min.X + (max.X - min.X) * inset, min.Z + (max.Z - min.Z) * inset);
            Vector2 bottomleft = new Vector2(min.X + (max.X - min.X) * outset, min.Z + (max.Z - min.Z) * outset);

            // Rect's y fields hold the Z range here, and the samples below put them back into Z.
            Rect outer = new Rect();
            outer.xMin = min.X;
            outer.xMax = max.X;
            outer.yMin = min.Z;
            outer.yMax = max.Z;

            Rect inner = new Rect();
            inner.xMin = topright.x;
            inner.xMax = bottomleft.x;
            inner.yMin = topright.y;
            inner.yMax = bottomleft.y;
            // Initialize lists
            List<Vector3> verts = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> triangles = new List<int>();
            List<Color> colors = new List<Color>();

            // The four cut positions run from the outer minimum to the outer maximum. A cell takes
            // its X from samples[j] and its Z from samples[i], so both axes use the same cuts.
            Vector3[] samples = new Vector3[] 
            { 
                new Vector3(outer.xMin, 0, outer.yMin), new Vector3(inner.xMin, 0, inner.yMin), new Vector3(inner.xMax, 0, inner.yMax), new Vector3(outer.xMax, 0, outer.yMax)
            };
            // Texture positions at the same fractions as the geometric cuts, so the border's share
            // of the texture matches its share of the frame.
            Vector2[] uvsamples = new Vector2[] { Vector2.zero, new Vector2(inset, inset), new Vector2(outset, outset), Vector2.one };

            // j picks the X band and i the Z band. The one cell with both in the middle band is
            // the hole, which leaves eight quads.
            for (int j = 0; j < 3; j++ )
            {
                int jc = j + 1;
                for (int i = 0; i < 3; i++)
                {
                    if(j == 1 && i == 1)
                        continue;
                    int ic = i + 1;
                    // Corners are added in the order (j,i), (j,ic), (jc,i), (jc,ic). The triangle
                    // loop after the grid relies on exactly four vertices per cell in this order.
                    verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(samples[j].x, 0, samples[i].z))));
                    verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(samples[j].x, 0, samples[ic].z))));
                    verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(samples[jc].x, 0, samples[i].z))));
                    verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(samples[jc].x, 0, samples[ic].z))));

                    // These UVs go through the isometric transformation rather than the scaler
                    // used by the tiling methods. Then X is halved, and Y is halved and lifted by
                    // 0.25.
                    Vector3F uv = transformation.Transform(new Vector3F(uvsamples[j].x, 0, uvsamples[i].y));
                    Vector3F uv1 = transformation.Transform(new Vector3F(uvsamples[j].x, 0, uvsamples[ic].y));
                    Vector3F uv2 = transformation.Transform(new Vector3F(uvsamples[jc].x, 0, uvsamples[i].y));
                    Vector3F uv3 = transformation.Transform(new Vector3F(uvsamples[jc].x, 0, uvsamples[ic].y));
                    uv.X = uv.X * 0.5f;
                    uv1.X = uv1.X * 0.5f;
                    uv2.X = uv2.X * 0.5f;
                    uv3.X = uv3.X * 0.5f;
                    uv.Y = uv.Y * 0.5f + 0.25f;
                    uv1.Y = uv1.Y * 0.5f + 0.25f;
                    uv2.Y = uv2.Y * 0.5f + 0.25f;
                    uv3.Y = uv3.Y * 0.5f + 0.25f;
                    uvs.Add(new UnityEngine.Vector2(uv.X, uv.Y));
                    uvs.Add(new UnityEngine.Vector2(uv1.X, uv1.Y));
                    uvs.Add(new UnityEngine.Vector2(uv2.X, uv2.Y));
                    uvs.Add(new UnityEngine.Vector2(uv3.X, uv3.Y));

                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
                    
                }
            }

            // Triangles are added after the grid, stepping through the vertices in blocks of four.
            // Eight cells give 32 vertices and 48 indices.
            for(int i = 0; i < verts.Count; i += 4)
            {
                triangles.Add(i + 0);
                triangles.Add(i + 1);
                triangles.Add(i + 2);

                triangles.Add(i + 2);
                triangles.Add(i + 1);
                triangles.Add(i + 3);
            }
            // Generate the mesh
            Mesh mesh = new Mesh();
            // Commit the mesh
            mesh.vertices = verts.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.colors = colors.ToArray();
            mesh.Optimize();
            GameObject result = new GameObject("Map_" + (number = ++number));

            result.transform.parent = containerGameObject.transform;
            result.AddComponent<MeshFilter>().mesh = mesh;

            // Assign the material
            result.AddComponent<MeshRenderer>().material = material;

            return result;
        }

        /// <summary>
        /// Tiles the rectangle from min to max in the same way as CreateFlatMeshCorners, but
        /// without bounds widening or atlas offsets, and then adds a trigger BoxCollider. The walk
        /// starts exactly at min.
        /// </summary>
        public static GameObject CreateLineBox(Vector3F min, Vector3F max, Vector3F UVOrigin, Material material, Vector3F UVElement)
        {
			IsometricTransformation transformation = UnityConfig.IsometricTransform;
			IsometricTransformation scaler = new IsometricTransformation(1f, 1f);
			Vector3F scale = new Vector3F(0.5f, 0.25f, 0);
			Vector3F translate = new Vector3F(0, 0.25f, 0);

			Mesh mesh = new Mesh ();
			GameObject result = new GameObject ("Map_" + (number = ++number));

            result.transform.parent = containerGameObject.transform;
			result.AddComponent<MeshFilter> ().mesh = mesh;
			result.AddComponent<MeshRenderer> ();
			List<Vector3> verts = new List<Vector3> ();
			List<Vector2> uvs = new List<Vector2> ();
			List<int> triangles = new List<int> ();
			List<Color> colors = new List<Color> ();

			//top to bottom
			for (float y = min.Z; y <= max.Z; )
			{
				//stepSizeV = the width of this section
				float stepSizeV = MathFunctions.Abs(MathFunctions.Fractional((UVOrigin.Z - y) / UVElement.Z));
				if (MathFunctions.AreEqual(0f, stepSizeV))
				{
					stepSizeV = 1;
				}
				// Row height to the next UV boundary in Z. y advances by this full amount after
				// each row.
				float deltaVertical = UVElement.Z * stepSizeV;

				//left to right
				for (float x = min.X; x <= max.X; )
				{
					//stepSizeU = the width of this section
					int currentVert = verts.Count;
					float stepSizeU = MathFunctions.Abs(MathFunctions.Fractional((UVOrigin.X - x) / UVElement.X));
					if (MathFunctions.AreEqual(0f, stepSizeU)) 
					{
						stepSizeU = 1;
					}
					
					float deltaHorizontal = UVElement.X * stepSizeU;
					float nextHeight = Math.Min(1, (max.X - x) / deltaHorizontal);
					// Depends only on y, so it has the same value for every cell in a row.
					float nextWidth = Math.Min(1, (max.Z - y) / deltaVertical);
					// Ends the row once no room is left in X or Z. When y is at max.Z this fires
					// on the first cell, so that row emits nothing.
					if(MathFunctions.AreEqual(0f, Math.Min(nextHeight,nextWidth)))
					{
						break;
					}

					// Create new vertices
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x, 0, y + nextWidth * deltaVertical))));
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x + nextHeight * deltaHorizontal, 0, y + nextWidth * deltaVertical))));
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x, 0, y))));
					verts.Add(UnityConversionHelper.CommonToUnity(transformation.Transform(new Vector3F(x + nextHeight * deltaHorizontal, 0, y))));

					// Create new uvs
					Vector3F uv = scaler.Transform(new Vector3F(1f - stepSizeU, 0, nextWidth));
					Vector3F uv1 = scaler.Transform(new Vector3F(nextHeight, 0, nextWidth));
					Vector3F uv2 = scaler.Transform(new Vector3F(1f - stepSizeU, 0, 1 - stepSizeV));
					Vector3F uv3 = scaler.Transform(new Vector3F(nextHeight, 0, 1 - stepSizeV));
					uv = new Vector3F(uv.X * scale.X, uv.Y * scale.Y, uv.Z * scale.Z) + translate;
					uv1 = new Vector3F(uv1.X * scale.X, uv1.Y * scale.Y, uv1.Z * scale.Z) + translate;
					uv2 = new Vector3F(uv2.X * scale.X, uv2.Y * scale.Y, uv2.Z * scale.Z) + translate;
					uv3 = new Vector3F(uv3.X * scale.X, uv3.Y * scale.Y, uv3.Z * scale.Z) + translate;
					uvs.Add(new UnityEngine.Vector2(uv.X, uv.Y));
					uvs.Add(new UnityEngine.Vector2(uv1.X, uv1.Y));
					uvs.Add(new UnityEngine.Vector2(uv2.X, uv2.Y));
					uvs.Add(new UnityEngine.Vector2(uv3.X, uv3.Y));

					// Create new triangles
					triangles.Add(currentVert + 0);
					triangles.Add(currentVert + 1);
					triangles.Add(currentVert + 2);
					

					triangles.Add(currentVert + 2);
					triangles.Add(currentVert + 1);
					triangles.Add(currentVert + 3);


					// Initialize colors
					colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
					colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
					colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
					colors.Add(new UnityEngine.Color(1f, 1f, 1f, 0.5f));
					// x advances by the full column step. On a clamped last column this carries x
					// past max.X.
					x += deltaHorizontal;
				}
				y += deltaVertical;
			}
			
			// Commit the mesh
			mesh.vertices = verts.ToArray();
			mesh.uv = uvs.ToArray();
			mesh.triangles = triangles.ToArray();
			mesh.colors = colors.ToArray();
			mesh.Optimize();
			
			// Assign the material
			UnityGameObjectHelper.FindComponent<MeshRenderer>(result, true).material = material;
			
			// Assign the trigger
			BoxCollider trigger = result.AddComponent<BoxCollider> ();
			// Makes the collider report overlaps without blocking physics movement.
			trigger.isTrigger = true;
			
			return result;
        }

        #endregion
    }
}
