/*
 * Blur component that turns three settings into the base Gaussian blur's resolution, steps and
 * radius, recomputing them whenever a setting changes and updating the shader once one is
 * assigned.
 */
namespace EditorPanels
{
    using UnityEngine;

    [ExecuteInEditMode]
    public class RapidBlurEffect : GaussianBlurEffect
    {
        /// <summary>
        /// These defaults reach the base blur only when a setter runs, since applyBlurSettings is
        /// called nowhere else.
        /// </summary>
        private int myDownSampleNum = 2;
        private float myBlurSpreadSize = 3f;
        private int myBlurIterations = 3;

        public int DownSampleNum
        {
            get { return myDownSampleNum; }
            set { myDownSampleNum = value; applyBlurSettings(); }
        }

        public float BlurSpreadSize
        {
            get { return myBlurSpreadSize; }
            set { myBlurSpreadSize = value; applyBlurSettings(); }
        }

        public int BlurIterations
        {
            get { return myBlurIterations; }
            set { myBlurIterations = value; applyBlurSettings(); }
        }

        // Downsampling lowers the sampled resolution, each iteration widens the kernel by one spread step.
        private void applyBlurSettings()
        {
            // With a downsample of 2, a 1080-pixel-high screen gives 1080 / 4 = 270.
            Resolution = Screen.height / (float)(1 << myDownSampleNum);
            HorizontalStep = 1f + myBlurSpreadSize;
            VerticalStep = 1f + myBlurSpreadSize;
            // Three iterations give a radius of 6, and twenty give 40, capped to 30.
            Radius = Mathf.Min(30f, 2f * myBlurIterations);
            if (shader != null)
            {
                updateShader();
            }
        }
    }
}
