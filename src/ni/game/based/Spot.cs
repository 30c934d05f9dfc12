/*
 * Draws a flat circular marker whose mesh comes from MeshUtils.createCircleMesh(12, radius). It is
 * coloured either from one of five sample points across a spots texture or from a custom hex
 * colour, and it turns left clicks and drags into caller-supplied callbacks. onCreated sets up the
 * renderer, material and UV table, and setup builds the mesh and optionally the collider.
 * setFrame, setType and setCustomColor need both onCreated and setup to have run. The mesh and
 * material are freed on destroy.
 */
using App.Collections;
using AppGlobals;
using EditorFactories;
using ni.manuscript;
using ni.ui;
using ni.ui.dragdrop;
using ni.utils.calc;
using ni.utils.debug;
using ni.utils.material;
using ni.utils.mesh;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
    public class Spot : BaseObject
    {
        private static readonly Str str_Textures_temp_spots = Str.create("Textures/temp/spots");
        private static readonly Str str_Textures_temp_white = Str.create("Textures/temp/WhitePixel");

        private Mesh myMesh;
        /// <summary>
        /// Number of frames in the UV table, so valid type indices are 0 to 4.
        /// </summary>
        private const int TYPES_COUNT = 5;

        private Vector2[] uvPoints;

        public DragDropHelper DDHelper = new DragDropHelper();
        private MeshCollider myCollider;

        public int myType;

        public VoidCallback myClickDelegate;

        public game.spots.SpotNode mySpotData;

        private Renderer myRenderer;

        private Material myMaterial;

        private bool isCustomColor;

        public Spot()
        {
        }

        public void setDDListeners(VoidCallback startDD,
            DragDropHelper.DragDelegate dragDD, VoidCallback stopDD)
        {
            DDHelper.myStartDragDelegate = startDD;
            DDHelper.myDragDelegate = dragDD;
            DDHelper.myStopDragDelegate = stopDD;
        }

        public void enableDD(bool enableDragDrop)
        {
            DDHelper.Enabled = enableDragDrop;
        }

        protected override void onCreated()
        {
            const float underSize = 0.25f;
            uvPoints = new Vector2[TYPES_COUNT];
            for (int i = 0; i < uvPoints.Length; i++)
            {
                // Frame i samples u = 0.25 * i + 0.02 at v = 0.5. For example, frame 2 uses (0.52,
                // 0.5).
                float val = underSize * (float) i;
                uvPoints[i] = new Vector2(val + 0.02f, 0.5f);
            }

            CachedAsset<Texture> item = Globals.Scene.TryGetAsset<Texture>(str_Textures_temp_spots);

            myRenderer = addComponent<MeshRenderer>();

            myMaterial = MaterialUtils.allocMaterialComplexTint("spot");
            myMaterial.mainTexture = item.Asset();
            // White tint at 25% alpha, so the spot looks translucent until setAlpha or
            // setCustomColor changes it.
            myMaterial.color = new Color(1, 1, 1, 0.25f);
            myRenderer.material = myMaterial;

            useAlphaWithCollider = true;
        }

        /// <summary>
        /// Changes only the alpha of the renderer's material colour and keeps its RGB, so it also
        /// works on top of a custom colour.
        /// </summary>
        public void setAlpha(float alpha)
        {
            Renderer r = GetComponent<MeshRenderer>();
            Color color = r.material.color;
            color.a = alpha;
            r.material.color = color;
        }

        public void setup(float radius, bool createAndRegisterCollider = true)
        {
            myMesh = MeshUtils.createCircleMesh(12, radius);

            MeshFilter filter = addComponent<MeshFilter>();
            filter.mesh = myMesh;

            if (createAndRegisterCollider)
            {
                addCollider();
            }
        }

        public void addCollider()
        {
            // An existing MeshCollider is reused, so calling this after removeCollider registers
            // the same component again for updates and hover.
            if (myCollider == null)
            {
                myCollider = addComponent<MeshCollider>();
            }

            registerForUpdates();

            registerHoverCollider(myCollider);
        }

        public void setCustomColor(string colorCode)
        {
            if (!isCustomColor)
            {
                // The first call switches to frame 0 and the white-pixel texture, so the material
                // colour alone decides the look. Later calls only change the colour.
                setFrame(0);

                CachedAsset<Texture> item = Globals.Scene.TryGetAsset<Texture>(str_Textures_temp_white);
                myMaterial.mainTexture = item.Asset();
                myRenderer.material = myMaterial;

                isCustomColor = true;
            }

            Color color = StringUtils.fromHex(colorCode);
            myRenderer.material.color = color;
        }

        public void removeCollider()
        {
            clearHoverCollider();
            unRegisterForUpdates();
        }

        public int getType()
        {
            return myType;
        }

        public void setType(int index)
        {
            myType = index;
            setFrame(index);
        }

        public void setFrame(int index)
        {
            // Every vertex gets the same UV, so the whole circle samples one point of the texture
            // and renders as one flat colour. The index must be one of the five frames, or the
            // lookup throws.
            int vertexCount = myMesh.vertices.Length;
            Vector2[] uvs = new Vector2[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                uvs[i] = uvPoints[index];
            }

            myMesh.uv = uvs;
        }

        protected override void onStopDrag()
        {
            DDHelper.stopDrag();
        }

        protected override void onDrag(Vector3 delta, Vector3 mouse)
        {
            // A true result from the drag helper cancels the pending press, so releasing after a
            // drag does not count as a click.
            if (DDHelper.drag(transform.position, delta, mouse))
            {
                myWasDown = false;
            }
        }

        private bool myWasDown = false;

        protected override void onMouseDown(bool isRButton = false)
        {
            if (isRButton) return;

            // The click is armed only when this spot's collider is the topmost hit, so overlapping
            // spots do not all react.
            if (Globals.Windows.getTopCollision().collider != getHoverCollider()) return;

            myWasDown = true;
        }

        protected override void onMouseUp(bool isRButton = false)
        {
            if (isRButton) return;

            // The flag is cleared before the collider test, so a release over something else still
            // disarms it. The callback fires only when both the press and the release hit this
            // collider.
            bool wasDown = myWasDown;
            myWasDown = false;

            if (Globals.Windows.getTopCollision().collider != getHoverCollider()) return;

            if (wasDown)
            {
                if (myClickDelegate != null)
                {
                    myClickDelegate.Invoke();
                }
            }
        }

        protected override void onDestroyEvent()
        {
            MaterialUtils.freeMaterialComplexTint(myMaterial);

            MeshUtils.freeMesh(myMesh);
        }
    }
}
