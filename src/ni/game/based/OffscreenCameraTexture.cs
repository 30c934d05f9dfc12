/*
 * Builds a flat quad whose texture is filled by a camera on the same object, so whatever is on the
 * chosen layer is rendered offscreen and shown on the quad. The building happens in _onCreated. It
 * makes the mesh and adds the camera only once. It then allocates a render texture sized from the
 * quad and texture-density fields and wires it into a material. Both editor changes
 * (onApplyModifications) and loading (unSerialize) call _onCreated. Each call registers its own
 * destroy handler, which frees the mesh, material and texture made by that call.
 */
using App.Caching;
using ni;
using ni.camera;
using ni.events;
using ni.serialization;
using ni.utils.material;
using ni.utils.mesh;
using UnityEngine;

namespace ni.game.based {
    [ExecuteInEditMode]
    public class OffscreenCameraTexture : DisplayObject {
        public NoOpChange offscreenCameraApplier;
        public string layerName = "Offscreen";
        /// <summary>
        /// Half-extents of the quad in local units: it spans -mySizeX..+mySizeX and
        /// -mySizeY..+mySizeY.
        /// </summary>
        public float mySizeX = SIZE_X;
        public float mySizeY = SIZE_Y;
        /// <summary>
        /// Texture pixels per unit of half-extent; with the defaults the render texture is 12.8*100
        /// by 5.4*100, i.e. 1280x540.
        /// </summary>
        public float myTextureSizeX = 100f;
        public float myTextureSizeY = 100f;

        protected OffscreenCameraTexture() {
        }

        private const float SIZE_X = 12.8f;
        private const float SIZE_Y = 5.4f;

        protected override void onCreated() {
            var ownRenderer = GetComponent<MeshRenderer>();
            if (ownRenderer == null) {
                ownRenderer = addComponent<MeshRenderer>();
            }
            var ownMesh = GetComponent<MeshFilter>();
            if (ownMesh == null) {
                ownMesh = addComponent<MeshFilter>();
            }
        }

        private Camera myCamera;

        public Camera getCamera() {
            return myCamera;
        }

        public void _onCreated() {
            var ownRenderer = GetComponent<MeshRenderer>();
            if (ownRenderer == null) {
                ownRenderer = addComponent<MeshRenderer>();
            }
            var ownMesh = GetComponent<MeshFilter>();
            if (ownMesh == null) {
                ownMesh = addComponent<MeshFilter>();
            }

            var myMesh = MeshUtils.getMesh();
            myMesh.name = "OffscreenCameraTexture";
            Vector3[] vertices = { new Vector3(-mySizeX, -mySizeY, 0.01f),
                                   new Vector3(mySizeX, -mySizeY, 0.01f),
                                   new Vector3(mySizeX, mySizeY, 0.01f),
                                   new Vector3(-mySizeX, mySizeY, 0.01f) };
            myMesh.vertices = vertices;
            Vector2[] uv = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
            myMesh.uv = uv;
            // Two triangles sharing corners 0 and 2 cover the quad; the UVs put (0,0) at corner 0
            // and (1,1) at corner 2 so the texture fills it upright.
            int[] triangles = { 0, 2, 1, 0, 3, 2 };
            myMesh.triangles = triangles;
            myMesh.RecalculateNormals();

            ownMesh.mesh = myMesh;

            if (myCamera == null) {
                myCamera = AddComponent<Camera>();
                myCamera.orthographic = true;
                // Orthographic size is the view's half-height, so using mySizeY here matches the
                // quad's own half-height.
                myCamera.orthographicSize = mySizeY;
                // The mask is cleared first so the camera renders only the layer added next.
                myCamera.cullingMask = 0;
                CameraUtils.includeLayer(myCamera, layerName);
            }

            // Sizes are truncated to int, and a 16-bit depth buffer is requested.
            var tex = new RenderTexture((int)(mySizeX * myTextureSizeX), (int)(mySizeY * myTextureSizeY), 16);
            tex.name = "tex.OffscreenCameraTexture";

            myCamera.targetTexture = tex;

            var mat = MaterialUtils.allocMaterialComplexTint("offscreen");
            ownRenderer.sharedMaterial = mat;
            ownRenderer.sharedMaterial.mainTexture = tex;

            addDestroyHandler(new HookHandler(delegate {
                MeshUtils.freeMesh(myMesh);
                MaterialUtils.freeMaterialComplexTint(mat);
                // The camera's target is cleared before the texture is destroyed, so the camera no
                // longer points at it.
                myCamera.targetTexture = null;

                destroy(tex);
            }));
        }

        protected override void onApplyModifications() {
            base.onApplyModifications();
            _onCreated();
        }
            
        public override void serialize(JsonSerializer serializer) {
            serializer.add("class", GetType().ToString());
            serializer.add("layerName", layerName);
            serializer.add("mySizeX", mySizeX);
            serializer.add("mySizeY", mySizeY);
            serializer.add("myTextureSizeX", myTextureSizeX);
            serializer.add("myTextureSizeY", myTextureSizeY);

            serializeTransformData(serializer);
        }

        public override void unSerialize(JsonSerializer serializer) {
            // layerName and the texture densities fall back to fixed defaults when missing, while
            // the sizes keep their current values.
            layerName = serializer.getString("layerName", "Offscreen");
            mySizeX = serializer.getFloat("mySizeX", mySizeX);
            mySizeY = serializer.getFloat("mySizeY", mySizeY);
            myTextureSizeX = serializer.getFloat("myTextureSizeX", 100f);
            myTextureSizeY = serializer.getFloat("myTextureSizeY", 100f);

            unSerializeTransformData(serializer);
            // Rebuilds mesh, camera target and texture from the loaded values.
            _onCreated();
        }
    }
}
