/*
 * Builds a grid mesh of size_x by size_y textured quads whose column widths and row heights
 * stretch independently, so the edge slices keep their size while the inner slices absorb a
 * resize. setWindowWidth and setWindowHeight only rewrite the slice arrays. applyModifications
 * then lets onApplyModifications recompute vertices in updateMesh and move each child so it keeps
 * its relative place inside its slice. buildMesh allocates the buffers, triangles and the mesh
 * shared by filter and collider, so it must run before updateMesh. Textures come from a path or an
 * atlas frame whose rectangle the UVs are mapped into.
 */
using System;
using System.Collections.Generic;
using App.Math;
using UnityEngine;
using EditorFactories;
using AppGlobals;
using App.Caching;
using App.Data;
using ni.animation;
using ni.game.based;
using ni.manuscript;
using ni.serialization;
using ni.utils.calc;
using ni.utils.material;
using ni.utils.mesh;
using ni.utils.math;
using ni.utils.str;

namespace ni.ui {
	[RequireComponent(typeof(MeshCollider))]
	[RequireComponent(typeof(MeshFilter))]
	[ExecuteInEditMode]
	[RequireComponent(typeof(MeshRenderer))]
	public class Multiline : DisplayObject {
		/// <summary>
		/// Quads across and down; buildMesh sizes each slice array to one more than this, one entry
		/// per vertex column or row.
		/// </summary>
		public int size_x = 3;
		public int size_y = 3;
		private float myWidth = 1;
		private float myHeight = 1;
        public DefaultChange MULTILINE_APPLIER;

        /// <summary>
        /// Per-column widths, one per vertex column. updateMesh forces entry 0 to 0, so vertex
        /// column j sits at the sum of entries 0..j. Entries 1 and last act as the fixed edge
        /// slices.
        /// </summary>
        public float[] myWidths;
		public float[] myHeights;

		/// <summary>
		/// Texture U per vertex column and V per vertex row as read by updateMesh; the Original
		/// arrays keep the loaded values before any atlas frame mapping.
		/// </summary>
		public float[] myUVX;
		public float[] myUVY;

		public float[] myUVXOriginal;
		public float[] myUVYOriginal;

		/// <summary>
		/// Each child Transform's local position as first seen after storeOriginalSizes, the
		/// unstretched reference used when children are remapped.
		/// </summary>
		private readonly Dictionary<object, PosAndSize> myChildrenOriginalPositions = new Dictionary<object, PosAndSize>();

        private Mesh myMesh;

        private Vector3[] myVertices;
		private Vector2[] myUV;

		public Str myTexturePath;
		private Str myResName;
		private Str mySequenceName;

		private Texture myTexture;
		private MeshRenderer myRenderer;

		float myMinWidth;
        float myMinHeight;

        /// <summary>
        /// Running far edges of each slice when storeOriginalSizes ran, e.g. widths [0,10,20,30,10]
        /// give [10,30,60,70].
        /// </summary>
        float[] myOriginalXs;
		float[] myOriginalYs;

		private Material myMaterial;

		private bool myRotated;

		/// <summary>
		/// The collider stays on the window system's ignore list while this object lives. The
		/// destroy handler removes it, returns the pooled mesh and, only if setTexture linked a
		/// renderer, frees the material.
		/// </summary>
		protected override void onCreated() {
			var mesh_collider = GetComponent<MeshCollider>();
			Globals.Windows.addColliderToIgnoreList(mesh_collider);
			addDestroyHandler(delegate { 
				Globals.Windows.removeColliderFromIgnoreList(mesh_collider);
				MeshUtils.freeMesh(myMesh); 
				if (myRenderer != null) {//free material
					MaterialUtils.freeMaterialHSBA(myMaterial);
				}
			});
		}

		public Texture getTexture() {
			return myTexture;
		}

		/// <summary>
		/// Points the UVs at one frame of an animator atlas: the atlas named in the animator JSON
		/// becomes the texture, and each original UV is scaled by the frame size and offset by its
		/// origin. This needs myUVXOriginal and myUVYOriginal, which in this class only
		/// _unSerializeImpl fills.
		/// </summary>
		public void setTextureFromFrame(Str maName, Str maSequence, int frameIndex) {
			var json = AnimatorRegistry.getJson(maName);
			var resName = json.getStr("atlas");

			setTexture(resName);

			var sequence = AnimatorRegistry.getSequenceSerializer(json, maSequence);
			var frame = AnimatorRegistry.readFrame(sequence.getArray("frames"), frameIndex);

			myUVX = new float[myUVXOriginal.Length];
			myUVY = new float[myUVYOriginal.Length];

			for (int i = 0; i < myUVXOriginal.Length; i++) {
				myUVX[i] = myUVXOriginal[i] * frame.myUVSize.x + frame.myUV.x;
			}

			for (int j = 0; j < myUVYOriginal.Length; j++) {
				// updateMesh writes 1 - myUVY, so this flip cancels there: original 0.5 with frame
				// size 0.25 and origin 0.5 stores 0.375 and reaches the vertex as 0.625.
				myUVY[j] = 1 - (myUVYOriginal[j] * frame.myUVSize.y + frame.myUV.y);
			}

			myRotated = frame.myRotated;
			// Rebuilds the mesh so the new UVs and rotation flag take effect.
			buildMesh();
		}

		public void setTexture(Str texturePath) {
			myTexturePath = texturePath;
			// Throws ModuleStateException when the scene has no cached asset under the path;
			// myTexturePath has already been overwritten by then.
			CachedAsset<Texture> texture = Globals.Scene.TryGetAsset<Texture>(texturePath);
			if (texture == null)
			{
				throw new ModuleStateException("Cannot find texture: " + texturePath);
			}
			setTexture(texture.Asset());
		}

		public void setTexture(Texture texture) {
			myTexture = texture;
			// Happens on the first call only: links the MeshRenderer into the entity's
			// RendererReference and allocates an HSBA material as its shared material. Later calls
			// just swap mainTexture.
			if (myRenderer == null) {
				myRenderer = GetComponent<MeshRenderer>();
				Entity entity = getEntity();

                var r = entity.GetComponentById<RendererReference>(RendererReference.TypeId);
                r.Renderer = new RendererHolder(myRenderer, null, part => { }, delegate { return true; });
				myMaterial = MaterialUtils.allocMaterialHSBA("Multiline: " + name);
				myRenderer.sharedMaterial = myMaterial;
			}
			myMaterial.mainTexture = myTexture;
		}

		/// <summary>
		/// The value is mirrored into TransformDataComponent so both records of the position agree;
		/// the getters read the transform alone.
		/// </summary>
		public override void setWindowX(float x) {
			transform.localPosition = TransformUtils.WithX(transform.localPosition, x);
			TransformDataComponent.PositionX = x;
		}

		public override void setWindowY(float y) {
			transform.localPosition = TransformUtils.WithY(transform.localPosition, y);
			TransformDataComponent.PositionY = y;
		}

		public override float getWindowX() {
			return transform.localPosition.x;
		}

		public override float getWindowY() {
			return transform.localPosition.y;
		}

		public float getMinWidth() {
			return myMinWidth;
		}

        public void setMinHeight(float value) {
			myMinHeight = value;
		}
		
		public float getMinHeight() {
			return myMinHeight;
		}

        public void setMinWidth(float value) {
			myMinWidth = value;
		}

		public void setPartWidth(int index, float width) {
			myWidths[index] = width;
		}

		public void setPartHeight(int index, float height) {
			myHeights[index] = height;
		}

		public float getPartWidth(int index) {
			return myWidths [index];
		}

		public float getPartHeight(int index) {
			return myHeights [index];
		}

		public int getPartWidthCount(){
			return myWidths.Length;
		}

		public int getPartHeightCount(){
			return myHeights.Length;
		}

		public override void setWindowWidth(float width) {
			// Returns without change when the width is unchanged or below the minimum. Columns 1
			// and last stay fixed; only inner columns 2..Length-2 are rescaled. Vertices are not
			// touched, so applyModifications must follow.
			if (NIMathUtils.equal(myWidth, width) || myMinWidth > width) {
				return;
			}

			var sides = myWidths[1] + myWidths[myWidths.Length - 1];
			var otherSides = width - sides;
			float ratio = 0;

			if (otherSides > 0) {
				// ratio is old inner width over new inner width. For example, widths
				// [0,10,20,30,10] at 70 resized to 120 give sides 20, otherSides 100 and ratio
				// 50/100 = 0.5, so the inner columns become 40 and 60, totalling 120.
				ratio = (myWidth - sides) / otherSides;
			}

			myWidth = width;

			// A zero ratio comes from otherSides not being positive or from the old inner width
			// being zero. In that case the inner columns get equal shares of otherSides instead of
			// being scaled.
			if (NIMathUtils.zero(ratio)) {
				ratio = otherSides / (myWidths.Length - 3);
				for (int i = 2; i < myWidths.Length - 1; i++) {
					myWidths[i] = ratio;
				}
			} else {
				for (int i = 2; i < myWidths.Length - 1; i++) {
					myWidths[i] /= ratio;
				}
			}
		}

		public override void setWindowHeight(float height) {
			// Applies the same scheme as setWindowWidth to rows: rows 1 and last stay fixed, and
			// the inner rows are rescaled or share the space equally.
			if (NIMathUtils.equal(myHeight, height) || myMinHeight > height) {
				return;
			}

			var sides = myHeights[1] + myHeights[myHeights.Length - 1];
			var otherSides = height - sides;
			float ratio = 0;

			if (otherSides > 0) {
				ratio = (myHeight - sides) / otherSides;
			}

            myHeight = height;

			if (NIMathUtils.zero(ratio)) {
				ratio = otherSides / (myHeights.Length - 3);
				for (int i = 2; i < myHeights.Length - 1; i++) {
					myHeights[i] = ratio;
				}
			} else {
				for (int i = 2; i < myHeights.Length - 1; i++) {
					myHeights[i] /= ratio;
				}
			}
		}

		public override float getWindowWidth() {
			return myWidth;
		}

		public override float getWindowHeight() {
			return myHeight;
		}

		protected override void onApplyModifications() {
			// Vertices come first, then children. Each child is recorded with zero size the first
			// time it is seen, then every child is remapped from its record.
			updateMesh();
			
			for (int i = 0; i < transform.childCount; i++) {
				var child = transform.GetChild(i);
				PosAndSize originalPosSize;
				myChildrenOriginalPositions.TryGetValue(child, out originalPosSize);
				if (originalPosSize == null) {
					originalPosSize = new PosAndSize(child.localPosition, 0, 0);
					myChildrenOriginalPositions.Add(child, originalPosSize);
				}

				// child is a Transform, so this resolves to the object overload, which moves the
				// position only.
				updateChildPosition(child, originalPosSize);
			}
		}

		/// <summary>
		/// Maps a coordinate from the layout stored by storeOriginalSizes onto the current slice
		/// sizes, keeping its proportional place in its slice. Returns false and keeps the value
		/// when coord is 0 or less, or when the result is exactly equal.
		/// </summary>
		private bool calculateCoord(float[] originalCoords, float[] sizes, float coord, out float newCoord) {
			newCoord = coord;

			if (coord <= 0) {
				return false;
			}

			// find coord interval
			var intervalIndex = -1;
			var lastIndex = originalCoords.Length - 1;
			for (int i = 0; i < originalCoords.Length; i++) {
				var origCord = originalCoords[i];
				// originalCoords ascends, so intervalIndex ends at the last edge at or before
				// coord; -1 means coord lies inside the first slice.
				if (coord >= origCord) {
					intervalIndex = i;
				}
			}
			
			// calculate new coord
			var sum = 0f;

			// Sums the current sizes of every slice before the one holding coord, which gives that
			// slice's current start.
			for (int i = 1; i < intervalIndex + 2; i++) {
				sum += sizes[i];
			}

			// Beyond the last edge the overshoot is added unscaled: edges [10,30,60,70] with a
			// current total of 120 map 80 to 130.
			if (intervalIndex == lastIndex) { // not interval but remainder
				sum += coord - originalCoords[lastIndex];
			} else {
				var pivotCord = 0f;
				if (intervalIndex != -1) {
					pivotCord = originalCoords[intervalIndex];
				}
				var origIntLength = originalCoords[intervalIndex + 1] - pivotCord;
				// Inside a slice the relative offset is kept. For example, edges [10,30,60,70]
				// with current sizes [0,10,40,60,10] and coord 20 give intervalIndex 0, sum 10 and
				// ratio (20-10)/20 = 0.5, so the result is 10 + 40*0.5 = 30.
				var intervalRatio = (coord - pivotCord) / origIntLength;
				sum += sizes[intervalIndex + 2] * intervalRatio;
			}

			if (newCoord != sum) {
				newCoord = sum;
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Layout y grows downward as negative local y, so y is negated for calculateCoord and
		/// negated back. z is kept, and any BaseObject on the child gets the same position in its
		/// TransformDataComponent.
		/// </summary>
		private void updateChildPosition(object control, PosAndSize originalPosSize) {
			var transform = (Transform)control;
			var origX = originalPosSize.pos.x;
			var origY = -originalPosSize.pos.y;
			var isModified = calculateCoord(myOriginalXs, myWidths, origX, out origX);
			var isModifiedY = calculateCoord(myOriginalYs, myHeights, origY, out origY);
			if (isModified || isModifiedY) {
				transform.localPosition = new UnityEngine.Vector3(origX, -origY, transform.localPosition.z);

				var dobj = transform.GetComponent<BaseObject>();
				if (dobj != null) {
					dobj.TransformDataComponent.SetPositionXYZ(origX, -origY, transform.localPosition.z);
				}
			}
		}

		/// <summary>
		/// Remaps both the start corner and the far corner (position plus size), so the control's
		/// size stretches with the slices it spans. applyModifications runs only if something
		/// changed.
		/// </summary>
		private void updateChildPosition(IWindowControl windowControl, PosAndSize originalPosSize) {
			var origX = originalPosSize.pos.x;
			var origY = -originalPosSize.pos.y;
			var width = originalPosSize.width + origX;
			var height = originalPosSize.height + origY;
			var isModifiedX = calculateCoord(myOriginalXs, myWidths, origX, out origX);
			var isModifiedY = calculateCoord(myOriginalYs, myHeights, origY, out origY);
			var isModifiedW = calculateCoord(myOriginalXs, myWidths, width, out width);
			var isModifiedH = calculateCoord(myOriginalYs, myHeights, height, out height);
			if (isModifiedX) {
				windowControl.setWindowX(origX);
			}
			if (isModifiedY) {
				windowControl.setWindowY(-origY);
			}
			if (isModifiedW) {
				windowControl.setWindowWidth(width - origX);
			}
			if (isModifiedH) {
				windowControl.setWindowHeight(height - origY);
			}
			if (isModifiedX || isModifiedY || isModifiedW || isModifiedH) {
				windowControl.applyModifications();
			}
		}

		public void updateMesh() {
			// Forces entry 0 to zero so the first vertex column and row sit at the origin.
			myWidths[0] = 0;
			myHeights[0] = 0;
			var xCount = myWidths.Length;
			var yCount = myHeights.Length;
			var w = 0f;
			var h = 0f;
			for (int i = 0; i < yCount; i++) {
				w = 0f;
				h += myHeights[i];
				for (int j = 0; j < xCount; j++) {
				
					w += myWidths[j];

					var index = i * xCount + j;
					// Vertices are stored row-major at (sum of widths, -sum of heights), so the
					// grid extends right and down into negative y.
					myVertices[index] = new Vector3(w, -h, 0);
					if (myRotated) {
						// For a rotated frame the UV of vertex (i, j) is stored at a transposed
						// index; in a 3x3 grid (xCount 4), i 0 and j 0 land at index 15.
						var newI = (xCount - j) * xCount - 1 - i;
						myUV[newI] = new Vector2(myUVX[j], 1 - myUVY[i]);
					} else {
						myUV[index] = new Vector2(myUVX[j], 1 - myUVY[i]);
					}
				}
			}
			
			myMesh.vertices = myVertices;
			myMesh.uv = myUV;

			// Width and height become the real sums of the slice arrays, replacing the values the
			// setters stored.
			myWidth = w;
			myHeight = h;
		}
		
		public void buildMesh() {
			var quadsCount = size_x * size_y;
			var wps = size_x + 1;
			var hps = size_y + 1;

			// Arrays are reset only when missing or of the wrong length, splitting the current
			// width into equal slices with evenly spaced UVs; arrays that are already present,
			// including loaded ones, are kept.
			if (myWidths == null || myWidths.Length != wps) {
				myWidths = new float[wps];
				myUVX = new float[wps];
				myWidths[0] = 0;
				for (int i = 1; i < wps; i++) {
					myWidths[i] = 1.0f / size_x * myWidth;
					myUVX[i] = ((float) i) / size_x;
				}
			}
			
			if (myHeights == null || myHeights.Length != hps) {
				myHeights = new float[hps];
				myUVY = new float[hps];
				myHeights[0] = 0;
				for (int i = 1; i < hps; i++) {
					myHeights[i] = 1.0f / size_y * myHeight;
					myUVY[i] = ((float) i) / size_y;
				}
			}
			
			// Snapshots the slice edges as the reference layout for remapping children and clears
			// the recorded child positions.
			storeOriginalSizes();
			
			var trisCount = quadsCount * 2;
			var verticesCount = wps * hps;

			myVertices = new Vector3[verticesCount];
			myUV = new Vector2[verticesCount];
			
			var tris = new int[trisCount * 3];
			
			// Builds two triangles per quad over the row-major vertex grid with stride wps; quad
			// (i, j) uses vertex i*wps+j, its right neighbour and the two below them.
			for (int i = 0; i < size_y; i++) {
				for (int j = 0; j < size_x; j++) {
					var quadI = i * size_x + j;
					var i6 = quadI * 6;
					tris[i6 + 0] = i * wps + j;
					tris[i6 + 2] = i * wps + j + wps;
					tris[i6 + 1] = i * wps + j + wps + 1;

					tris[i6 + 3] = i * wps + j;
					tris[i6 + 5] = i * wps + j + wps + 1;
					tris[i6 + 4] = i * wps + j + 1;
				}
			}

			// Unity rejects triangle indices beyond the vertex count, so the cleared mesh gets its
			// vertices through applyModifications before the triangles are assigned.
			myMesh = MeshUtils.getMesh();
			myMesh.name = "multiline: " + name;
			myMesh.Clear();
			applyModifications();
			              
			myMesh.triangles = tris;
			myMesh.uv = myUV;

			var mf = GetComponent<MeshFilter>();
			var mc = GetComponent<MeshCollider>();
			mf.mesh = myMesh;			
			// The same mesh is rendered and used as the collider shape.
			mc.sharedMesh = myMesh;
		}

		/// <summary>
		/// Empty names are skipped. myUVX and myUVY are written under the keys that
		/// _unSerializeImpl reads into the Original arrays.
		/// </summary>
		public override void serialize(JsonSerializer serializer) {
			base.serialize(serializer);
			serializer.add("size_x", size_x);
			serializer.add("size_y", size_y);
			serializer.add("Width", myWidth);
			serializer.add("Height", myHeight);
			serializer.add("minWidth", myMinWidth);
			serializer.add("minHeight", myMinHeight);

			if (!Str.isNullOrEmpty(myTexturePath))
				serializer.add("myTexturePath", myTexturePath);
			if (!Str.isNullOrEmpty(myResName))
				serializer.add("resName", myResName);
			if (!Str.isNullOrEmpty(mySequenceName))
				serializer.add("sequenceName", mySequenceName);
			var data = SerializerHelper.stringFromArray(myWidths);
			serializer.add("myWidths", data);
			data = SerializerHelper.stringFromArray(myHeights);
			serializer.add("myHeights", data);
			data = SerializerHelper.stringFromArray(myUVX);
			serializer.add("myUVX", data);
			data = SerializerHelper.stringFromArray(myUVY);
			serializer.add("myUVY", data);
		}

		public void storeOriginalSizes() {
			myChildrenOriginalPositions.Clear();

			myOriginalXs = new float[myWidths.Length - 1];
			myOriginalXs[0] = myWidths[1];
			
			for (int j = 1; j < myWidths.Length - 1; j++) {
				myOriginalXs[j] = myWidths[j + 1] + myOriginalXs[j - 1];
			}

			myOriginalYs = new float[myHeights.Length - 1];
			myOriginalYs[0] = myHeights[1];

			for (int j = 1; j < myHeights.Length - 1; j++) {
				myOriginalYs[j] = myHeights[j + 1] + myOriginalYs[j - 1];
			}
		}

		/// <summary>
		/// The base call runs with false so onCreated fires once at the end. Missing sizes default
		/// to 3. Loaded UVs become the Original arrays, and working copies are taken so frame
		/// mapping leaves the originals untouched.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
			base._unSerializeImpl(serializer, false);
			size_x = serializer.getInt("size_x", 3);
			size_y = serializer.getInt("size_y", 3);
			myWidth = serializer.getFloat("Width", 3);
			myHeight = serializer.getFloat("Height", 3);
			myMinWidth = serializer.getFloat("minWidth", 0f);
			myMinHeight = serializer.getFloat("minHeight", 0f);

			myTexturePath = serializer.getStr("myTexturePath", Str.Empty);
			myResName = serializer.getStr("resName", Str.Empty);
			mySequenceName = serializer.getStr("sequenceName", Str.Empty);
			myWidths = SerializerHelper.floatArrayFromString(serializer.getString("myWidths", ""));
			myHeights = SerializerHelper.floatArrayFromString(serializer.getString("myHeights", ""));
			myUVXOriginal = SerializerHelper.floatArrayFromString(serializer.getString("myUVX", ""));
			myUVYOriginal = SerializerHelper.floatArrayFromString(serializer.getString("myUVY", ""));

			myUVX = new float[myUVXOriginal.Length];
			myUVY = new float[myUVYOriginal.Length];
			
			for (int i = 0; i < myUVXOriginal.Length; i++) {
				myUVX[i] = myUVXOriginal[i];
			}
			
			for (int j = 0; j < myUVYOriginal.Length; j++) {
				myUVY[j] = myUVYOriginal[j];
			}

			// The mesh is built before the texture so setTextureFromFrame can rebuild it with
			// frame UVs. A texture path wins over an animator resource, which always uses frame 0.
			buildMesh();
			
			if (!Str.isNullOrEmpty(myTexturePath)) {
				setTexture(myTexturePath);
			} else if (!Str.isNullOrEmpty(myResName)) {
				setTextureFromFrame(myResName, mySequenceName, 0);
			}

			// Runs again because the texture step may rebuild the mesh; it also clears child
			// positions recorded during those builds.
			storeOriginalSizes();

			if (callOnCreate) {
				onCreated();
			}
		}

		/// <summary>
		/// The mesh's y runs negative downward, so y is mirrored: mesh y from -3 to 0 gives an AABB
		/// from 0 to 3, with z flattened to 0.
		/// </summary>
		public override Bounds getAABB() {
			var bounds = myMesh.bounds;
			myAABB = new Bounds();
			myAABB.min = new Vector3(bounds.min.x, -bounds.max.y, 0);
			myAABB.max = new Vector3(bounds.max.x, -bounds.min.y, 0);
			return myAABB;
		}

		/// <summary>
		/// newValue is unboxed to float, so it must be a boxed float; the resize is applied at
		/// once.
		/// </summary>
		protected override void absoluteWListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue) {
			setWindowWidth((float)newValue);
			applyModifications();
		}

		protected override void absoluteHListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue) {
			setWindowHeight((float)newValue);
			applyModifications();
		}
	}

	/// <summary>
	/// Holds a child's reference position and size; only pos can change after construction.
	/// </summary>
	public class PosAndSize {
		public Vector3 pos;
		public readonly float width;
		public readonly float height;

		public PosAndSize(Vector3 pos, float width, float height) {
			this.height = height;
			this.width = width;
			this.pos = pos;
		}
	}
}
