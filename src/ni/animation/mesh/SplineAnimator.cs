/*
 * Animates a hierarchy of textured quads along key points loaded from JSON. _unSerialize reads the
 * name, total time and atlas texture, and builds a SplineFrame for each entry of every nested
 * "images" array. It then wraps one renderer in a SplineRendererHolder, whose colour changes reach
 * every frame through updateShader. Each update advances the clock, normalises it against the
 * total time and lets every frame interpolate between its key points. For hit tests and bounds,
 * the frame meshes are combined into one mesh relative to the animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;
using ni.utils.mesh;
using ni.utils.material;
using ni.utils.str;
using ni.utils.math;
using ni.game.based;
using ni.serialization;
using ni.animation.mesh;

namespace ni.animation.mesh
{
    /// <summary>
    /// Gives RendererHolder a renderer with no transform controller, no parts and processing always
    /// allowed. Because updateShader is overridden, the base tiling path, the only reader of the
    /// transform controller, doesn't run here.
    /// </summary>
    public class SplineRendererHolder : RendererHolder
    {
        private readonly SplineAnimator mySplineAnimator;

        public SplineRendererHolder(MeshRenderer renderer, SplineAnimator splineAnimator) : base(renderer, null, (a) => { }, () => { return true;})
        {
            mySplineAnimator = splineAnimator;
        }

        protected override void updateShader()
        {
            // Passes only whether any colour layer is non-neutral, and the animator reads the
            // holder's values itself.
            mySplineAnimator.updateShader(isShaderDataChanged());
        }
    }

    public class SplineAnimator : MeshAnimator
    {
        private static readonly Str str_play0 = Str.create("play0");
        /// <summary>
        /// Holds frames from every depth in one flat list, in the order processFrames appends them.
        /// </summary>
        readonly UnorderedList<SplineFrame> myFrames = new UnorderedList<SplineFrame>(8);
        private Material material;
        private float myTotalTime;
        private float myCurrentTime = 0f;
        private Mesh myMesh;
        /// <summary>
        /// Because this is static, the first constructed animator builds the single-sequence list
        /// and all instances share it.
        /// </summary>
        private static UnorderedList<Str> mySequences;

        public SplineAnimator()
        {
            if (mySequences == null)
            {
                mySequences = new UnorderedList<Str>(8);
                mySequences.SetItem(0, str_play0);
            }
        }

        protected override void onCreated()
        {
            base.onCreated();
            // This one HSBA material is handed to every frame as its sharedMaterial. myMesh later
            // receives the combined frame meshes.
            material = MaterialUtils.allocMaterialHSBA("splineAnimator");
            myMesh = MeshUtils.getMesh();
        }

        protected override void _sys_setEnabled()
        {
            for (int i = 0; i < myFrames.Count(); i++)
            {
                // A frame renders only when the animator is both enabled and visible.
                myFrames.Get(i).myRenderer.enabled = isEnabled() && Visible;
            }
        }

        public override Str getAnimatorType()
        {
            return str_splineAnimator;
        }

        public override void unSerialize(JsonSerializer serializer)
        {
            _unSerialize(serializer);
        }

        public override void _unSerialize(JsonSerializer serializer, Str specificSequence = null)
        {
            setName(serializer.getStr("name"));
            myMesh.name = myName.String;
            myTotalTime = serializer.getFloat("t");
            Str texturePath = serializer.getStr("atlas");

            // A missing atlas leaves the material without a main texture and loading goes on.
            CachedAsset<Texture> textureObject = Globals.Scene.TryGetAsset<Texture>(texturePath);
            if (textureObject != null)
            {
                material.mainTexture = textureObject.Asset();
            }

            name = "SA: " + myName;

            processFrames(this, serializer);
            // Get(0) is the first frame appended, which for nested data is a leaf (see
            // processFrames) and not necessarily the first top-level image.
            myRendererHolder = new SplineRendererHolder(TransformUtils.GetOrAddComponent<MeshRenderer>(myFrames.Get(0)), this);
        }

        public override Collider getCollider()
        {
            // Recombines the frame meshes first so that the collider gets current geometry.
            recalculateBounds();
            if (myCollider == null)
            {
                myCollider = TransformUtils.GetOrAddComponent<MeshCollider>(this);
                myCollider.cookingOptions = MeshColliderCookingOptions.None;
                var meshFilter = this.addComponent<MeshFilter>();
                meshFilter.mesh = myMesh;
                myCollider.sharedMesh = myMesh;
            }
            return myCollider;
        }

        public override bool testAlphaForHit(RaycastHit hit)
        {
            // Tries the holder's renderer first, then each frame, and reports a hit as soon as one
            // alpha test passes.
            if (BaseObject.testAlphaForHit(hit, myRendererHolder.Renderer))
            {
                return true;
            }

            for (int i = 0; i < myFrames.Count(); i++)
            {
                SplineFrame frame = myFrames.Get(i);
                if (frame.testAlphaForHit(hit))
                {
                    return true;
                }
            }

            return false;
        }

        public override void updateCollider()
        {
            if (getCollider() != null && !isComposite())
            {
                // Clearing sharedMesh before assigning it again makes the collider take the
                // recombined mesh. Composite objects are left as they are.
                myCollider.sharedMesh = null;
                myCollider.sharedMesh = myMesh;
            }
        }

        /// <summary>
        /// One sample of a frame's motion. Its time is compared with the normalised spline time in
        /// SplineFrame.update.
        /// </summary>
        public class KeyPoint
        {
            public float time;
            public float x;
            public float y;
            public float angle;
            public float alpha;
            public float scaleX;
            public float scaleY;
            public Transform myTransform;
        }

        /// <summary>
        /// One quad of the animation, which builds its mesh from JSON frame data and moves itself
        /// between its key points.
        /// </summary>
        public class SplineFrame : BaseObject
        {
            public MeshRenderer myRenderer = null;
            private Mesh myMesh;
            private Frame myFrame;
            private KeyPoint[] myKeyPoints;

            public SplineFrame()
            {
            }

            public Frame getFrame()
            {
                return myFrame;
            }

            protected override void onDestroyEvent()
            {
                MeshUtils.freeMesh(myMesh);
            }

            public void createFrame(JsonSerializer frameData, Material material, SplineAnimator splineAnimator)
            {
                JsonSerializer.Array keyPointsData = frameData.getArray("points");
                // Missing a, sX and sY values default to 1, so alpha and scale stay at their
                // identity.
                myKeyPoints = new KeyPoint[keyPointsData.size()];
                for (int i = 0; i < keyPointsData.size(); i++)
                {
                    JsonSerializer keyPointData = keyPointsData.getItem(i);
                    KeyPoint keyPoint = new KeyPoint();
                    keyPoint.time = keyPointData.getFloat("t");
                    keyPoint.x = keyPointData.getFloat("x");
                    keyPoint.y = keyPointData.getFloat("y");
                    keyPoint.angle = keyPointData.getFloat("r");
                    keyPoint.alpha = keyPointData.getFloat("a", 1);
                    keyPoint.scaleX = keyPointData.getFloat("sX", 1);
                    keyPoint.scaleY = keyPointData.getFloat("sY", 1);
                    keyPoint.myTransform = transform;
                    myKeyPoints[i] = keyPoint;
                }

                float x = myKeyPoints[0].x;
                float y = myKeyPoints[0].y;

                // Builds one quad: four vertices and two triangles, (0, 1, 2) and (0, 2, 3), which
                // share the diagonal from corner 0 to corner 2.
                int vertexCount = 1;
                int trianglesCount = vertexCount * 6;
                int uvSize = vertexCount * 4;
                Vector3[] vertices = new Vector3[uvSize];
                Vector3[] normals = new Vector3[uvSize];
                Vector2[] uvs = new Vector2[uvSize];
                int[] triangles = new int[trianglesCount];

                triangles[0] = 0;
                triangles[1] = 1;
                triangles[2] = 2;
                triangles[3] = 0;
                triangles[4] = 2;
                triangles[5] = 3;

                myMesh = MeshUtils.getMesh();
                myMesh.name = "SplineFrame: " + splineAnimator.getName().String;
                // The arrays assigned here are all zero. Their vertices and UVs are replaced below
                // once _prepareFrameData has filled the frame corners.
                myMesh.Clear();
                myMesh.vertices = vertices;
                myMesh.triangles = triangles;
                myMesh.normals = normals;
                myMesh.uv = uvs;

                var meshFilter = this.addComponent<MeshFilter>();
                meshFilter.mesh = myMesh;
                myRenderer = this.addComponent<MeshRenderer>();
                myRenderer.sharedMaterial = material;

                myFrame = new Frame();
                myFrame.myPivot = new Vector2(frameData.getFloat("px"), frameData.getFloat("py"));
                myFrame.mySize = new Vector2(frameData.getFloat("w"), frameData.getFloat("h"));
                myFrame.myUV = new Vector2(frameData.getFloat("u"), frameData.getFloat("v"));
                myFrame.myUVSize = new Vector2(frameData.getFloat("cu"), frameData.getFloat("cv"));

                _prepareFrameData(myFrame);

                myMesh.vertices = myFrame.vertices;
                myMesh.uv = myFrame.uv;

                // Each unit of order lowers z by 0.0001 from the animator's, so order 3 lies
                // 0.0003 below it. x and y come from the first key point.
                float z = splineAnimator._sys_transform.position.z - 0.0001f * frameData.getFloat("order");
                _sys_transform.localPosition = new Vector3(x, y, 0);
                TransformUtils.SetPositionZ(_sys_transform, z);
                TransformDataComponent.SetPosition(_sys_transform.localPosition);
            }

            /// <summary>
            /// Corners run bottom-left, top-left, top-right, bottom-right, offset by the pivot. A
            /// pivot of (10, 5) and size (40, 20) give (-10, -5), (-10, 15), (30, 15) and (30, -5).
            /// UVs follow the same corner order across myUVSize.
            /// </summary>
            private void _prepareFrameData(Frame frame)
            {
                float x1 = -frame.myPivot.x;
                float y1 = -frame.myPivot.y;

                float x2 = frame.mySize.x;
                float y2 = frame.mySize.y;

                frame.vertices[0] = new Vector3(x1, y1, 0);
                frame.vertices[1] = new Vector3(x1, y1 + y2, 0);
                frame.vertices[2] = new Vector3(x1 + x2, y1 + y2, 0);
                frame.vertices[3] = new Vector3(x1 + x2, y1, 0);

                frame.uv[0] = new Vector2(frame.myUV.x, frame.myUV.y);
                frame.uv[1] = new Vector2(frame.myUV.x, frame.myUV.y + frame.myUVSize.y);
                frame.uv[2] = new Vector2(frame.myUV.x + frame.myUVSize.x, frame.myUV.y + frame.myUVSize.y);
                frame.uv[3] = new Vector2(frame.myUV.x + frame.myUVSize.x, frame.myUV.y);
            }

            public Mesh getMesh()
            {
                return myMesh;
            }

            public Bounds recalculateBounds()
            {
                myMesh.RecalculateBounds();

                return myMesh.bounds;
            }

            public void update(float splineTime, Vector4 currentHSBA)
            {
                // Finds the first key point after index 0 whose time is past splineTime. With
                // times 0, 0.5 and 1 and a splineTime of 0.75, prev is 0.5, next is 1 and
                // lerpValue is 0.25 / 0.5 = 0.5. Past the last key point the last pair is used and
                // Mathf.Lerp clamps the factor to 1; before key point 1 it clamps to 0.
                int nextFrameIndex = myKeyPoints.Length - 1;
                for (int i = 1; i < myKeyPoints.Length; i++)
                {
                    if (myKeyPoints[i].time > splineTime)
                    {
                        nextFrameIndex = i;
                        break;
                    }
                }

                KeyPoint prevKeyPoint = myKeyPoints[Mathf.Max(nextFrameIndex - 1, 0)];
                KeyPoint nextKeyPoint = myKeyPoints[nextFrameIndex];
                float frameTime = splineTime - prevKeyPoint.time;
                // With a single key point, prev and next are the same, so no property below
                // differs and this factor goes unused.
                float lerpValue = frameTime / (nextKeyPoint.time - prevKeyPoint.time);

                // Each property is written only when its two key points differ, so still stretches
                // leave the transform and material alone.
                bool needApplyPos = false;
                float x = prevKeyPoint.x;
                if (prevKeyPoint.x != nextKeyPoint.x)
                {
                    x = Mathf.Lerp(prevKeyPoint.x, nextKeyPoint.x, lerpValue);
                    needApplyPos = true;
                }

                bool needApplyPosY = false;
                float y = prevKeyPoint.y;
                if (prevKeyPoint.y != nextKeyPoint.y)
                {
                    y = Mathf.Lerp(prevKeyPoint.y, nextKeyPoint.y, lerpValue);
                    needApplyPosY = true;
                }

                if (needApplyPos || needApplyPosY)
                {
                    transform.localPosition = new Vector3(x, y, transform.localPosition.z);
                }

                if (prevKeyPoint.alpha != nextKeyPoint.alpha)
                {
                    float a = Mathf.Lerp(prevKeyPoint.alpha, nextKeyPoint.alpha, lerpValue);

                    // Renderer.material gives this renderer its own material instance, so the
                    // alpha stays on this frame. w is the key point alpha times the holder's
                    // alpha.
                    Material material = myRenderer.material;
                    Vector4 hsla = material.GetVector("_HSLAAdjust");
                    hsla.w = a * currentHSBA.w;
                    material.SetVector("_HSLAAdjust", hsla);
                }

                bool needApplyScaleX = false;
                float scaleX = prevKeyPoint.scaleX;
                if (prevKeyPoint.scaleX != nextKeyPoint.scaleX)
                {
                    scaleX = Mathf.Lerp(prevKeyPoint.scaleX, nextKeyPoint.scaleX, lerpValue);
                    needApplyScaleX = true;
                }

                bool needApplyScaleY = false;
                float scaleY = prevKeyPoint.scaleY;
                if (prevKeyPoint.scaleY != nextKeyPoint.scaleY)
                {
                    scaleY = Mathf.Lerp(prevKeyPoint.scaleY, nextKeyPoint.scaleY, lerpValue);
                    needApplyScaleY = true;
                }

                if (needApplyScaleX || needApplyScaleY)
                {
                    transform.localScale = new Vector3(scaleX, scaleY, transform.localScale.z);
                }

                if (prevKeyPoint.angle != nextKeyPoint.angle)
                {
                    // Only the z rotation is animated; the x and y Euler angles are kept.
                    float z = Mathf.Lerp(prevKeyPoint.angle, nextKeyPoint.angle, lerpValue);
                    Vector3 eulerAngles = transform.localEulerAngles;
                    transform.localEulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, z);
                }
            }
        }

        public override Bounds recalculateBounds()
        {
            // Moves the animator to the world origin while combining, so the frames' localToWorld
            // matrices give positions relative to it, and restores it afterwards. The bounds start
            // as an empty box at the origin, so the origin is always inside them.
            Vector3 position = _sys_transform.position;
            _sys_transform.position = Vector3.zero;
            CombineInstance[] combineInstances = new CombineInstance[myFrames.Count()];

            Bounds result = new Bounds(Vector3.zero, Vector3.zero);
            for (int i = 0; i < myFrames.Count(); i++)
            {
                result.Encapsulate(myFrames.Get(i).recalculateBounds());
                combineInstances[i].mesh = myFrames.Get(i).getMesh();
                combineInstances[i].transform = myFrames.Get(i).transform.localToWorldMatrix;
            }

            myMesh.Clear();
            myMesh.CombineMeshes(combineInstances);

            _sys_transform.position = position;
            myBounds = result;
            return myBounds;
        }

        public override UnorderedList<Str> getSequences()
        {
            return mySequences;
        }

        public override Str getCurrentSequenceName(bool getMainSequenceName = false)
        {
            return str_play0;
        }

        public void updateShader(bool isShaderDataChanged)
        {
            // Applies getHSBA and getRGBT, the holder's own layer rather than its merged result,
            // to every frame material. It uses RendererHolder's premultiplied tint, so (1, 0, 0,
            // 0.25) becomes (0.25, 0, 0, 0.75).
            if (isShaderDataChanged)
            {
                for (int i = 0; i < myFrames.Count(); i++)
                {
                    myFrames.Get(i).myRenderer.material.shader = MaterialUtils.shaderHSBA;
                    myFrames.Get(i).myRenderer.material.SetVector("_HSLAAdjust", RendererHolder.getHSBA());
                    Vector4 tint = RendererHolder.getRGBT();
                    Vector4 iTint = new Vector4(tint.x * tint.w, tint.y * tint.w, tint.z * tint.w, 1 - tint.w);
                    myFrames.Get(i).myRenderer.material.SetVector("_Tint", iTint);
                }
            }
            else
            {
                for (int i = 0; i < myFrames.Count(); i++)
                {
                    myFrames.Get(i).myRenderer.material.shader = MaterialUtils.shaderUnlitTransparent;
                }
            }
        }
        public override void update(float deltaTime, float gameplayDeltaTime)
        {
            // While paused the clock doesn't advance and the frames keep their pose.
            if (Pause) return;
            if (myGameplayTime)
            {
                myCurrentTime += gameplayDeltaTime;
            }
            else
            {
                myCurrentTime += deltaTime;
            }

            for (int i = 0; i < myFrames.Count(); i++)
            {
                // Wraps the time and normalises it to 0–1: a total of 2 and a current time of 5
                // give 5 % 2 / 2 = 0.5. The holder's HSBA is passed so that frame alpha scales
                // with it.
                myFrames.Get(i).update(myCurrentTime % myTotalTime / myTotalTime, RendererHolder.getHSBA());
            }
        }

        /// <summary>
        /// Recurses: each "images" entry becomes a child of parent, and that entry's own "images"
        /// become its children. A frame is appended after its descendants, so images [A with images
        /// [B], C] give the order B, A, C.
        /// </summary>
        private void processFrames(BaseObject parent, JsonSerializer serializer)
        {
            JsonSerializer.Array framesData = serializer.getArray("images");
            if (framesData == null)
            {
                return;
            }

            for (int i = 0; i < framesData.size(); i++)
            {
                JsonSerializer frameData = framesData.getItem(i);
                var newFrame = createObject<SplineFrame>();
                parent.addChild(newFrame);
                newFrame.createFrame(frameData, material, this);

                processFrames(newFrame, frameData);

                myFrames.SetItem(myFrames.Count(), newFrame);
            }
        }

        protected override void onDestroyEvent()
        {
            // Frees the combined mesh; each SplineFrame frees its own mesh in its own
            // onDestroyEvent.
            MeshUtils.freeMesh(myMesh);
            base.onDestroyEvent();
        }
    }
}
