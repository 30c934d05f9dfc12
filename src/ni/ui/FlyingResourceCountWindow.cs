/*
 * Small display object showing a resource icon with a right-aligned count next to it. onCreated
 * builds the count text, setResourceIcon loads and fits the icon only when its name changes, and
 * setAlpha fades both. A static pool keyed by Str holds stacks of these windows. A static counter
 * gives each new instance a zIndex.
 */
namespace ni.ui
{
    using App.Collections;
    using App.Math;
    using game.based;
    using game.based.text;
    using System.Collections.Generic;
    using utils.str;
    using UnityEngine;

    public class FlyingResourceCountWindow : DisplayObject
    {
        public static HashMap<Str, Stack<ni.ui.FlyingResourceCountWindow>> flyingResPool = new HashMap<Str, Stack<ni.ui.FlyingResourceCountWindow>>();

        /// <summary>
        /// Cycles through 0 to 50: after 50 the next increment gives 51, which resets to 0.
        /// </summary>
        private static int z_index;
        private static readonly Str str_FlyingResourceCountWindowFontStyle = Str.create("BipsNormalLightBlue26_OutlineBlue");

        public float zIndex;

        MeshAnimatorObject myResourceIcon;
        TextObjectTMP myResourceCount;
        Str myResourceIconName = Str.Empty;
        Str myResourceName = Str.Empty;

        public FlyingResourceCountWindow()
        {
        }

        override protected void onCreated()
        {
            ++z_index;
            if (z_index > 50)
            {
                z_index = 0;
            }
            zIndex = z_index;

            myResourceCount = createObject<TextObjectTMP>();
            addChild(myResourceCount, default(Vector3), false);
            myResourceCount.name = "ResourceCount";
            TransformUtils.SetScale(myResourceCount.getRectTransform(), 1f);
            myResourceCount.setAlignment("Right");
            myResourceCount.setFontStyle(str_FlyingResourceCountWindowFontStyle);
        }

        public void setResourceIcon(Str resName)
        {
            if (!myResourceIconName.Equals(resName))
            {
                if (myResourceIcon != null)
                {
                    myResourceIcon.destroy();
                }

                myResourceIconName = resName;

                myResourceIcon = createObject<MeshAnimatorObject>(null, false);
                myResourceIcon.name = "ResourceIcon";
                myResourceIcon.loadFromResource(resName);
                myResourceIcon.setSequence(myResourceIcon.myMeshAnimator.getDefaultSequence());
                addChild(myResourceIcon, new Vector3(), false);

                Bounds bounds = myResourceIcon.myMeshAnimator.recalculateBounds();

                Vector3 meshSize = myResourceIcon.getAABBSize();
                // Fits the icon into a 0.6 by 0.6 box and keeps its aspect; e.g. a 1.2 by 0.3 mesh
                // gives min(0.5, 2) = 0.5, drawn as 0.6 by 0.15.
                float scale = Mathf.Min(0.6f / meshSize.x, 0.6f / meshSize.y);
                myResourceIcon.transform.localScale = new Vector3(scale, scale, 1.0f);
                // Scale and position are written to both the Unity transform and
                // TransformDataComponent so the two match.
                myResourceIcon.TransformDataComponent.SetScale(scale, scale);

                const float offset_x = -0.3f;
                // Subtracting the scaled bounds center puts the icon's visual center at x = -0.3,
                // y = 0, whatever the mesh pivot.
                Vector3 position = new Vector3(offset_x - bounds.center.x * scale, -bounds.center.y * scale, 0.0f);
                myResourceIcon.transform.localPosition = position;
                myResourceIcon.TransformDataComponent.SetPosition(position);
            }
        }

        public void setResourceCount(string resourceCountText)
        {
            myResourceCount.transform.localPosition = new Vector3(0.25f, 0.0f, 0.0f);
            myResourceCount.setTextAsIs(resourceCountText);
        }

        /// <summary>
        /// Needs an icon already created by setResourceIcon; only the alpha of the icon's HSBA is
        /// replaced.
        /// </summary>
        override public void setAlpha(float value)
        {
            Vector4 hsb = myResourceIcon.myMeshAnimator.RendererHolder.getHSBA();
            myResourceIcon.myMeshAnimator.RendererHolder.setHSBA(new Vector4(hsb.x, hsb.y, hsb.z, value));
            myResourceCount.setAlpha(value);
        }

        public void setResourceName(Str resourceName)
        {
            myResourceName = resourceName;
        }

        public Str getResourceName()
        {
            return myResourceName;
        }
    }
}
