/*
 * Window that lists every achievement in a slide area and shows a collected count. setup sizes the
 * grid to the achievement count and fills each row through OnProvideView. That callback looks the
 * achievement up as "achieve" plus the row id and centres its name and description vertically
 * around the row middle. Each row's own icon appears only once the achievement is completed.
 */
using App.Math;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.achievements;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace hermes.ui
{
    public class AchievesWindow : UIWindowBase
    {

        private NISlideArea mySlider;
        private TextObjectTMP myCollectedText;

        static readonly Str str_achievementsico0 = Str.create("achievementsico0");

        /// <summary>
        /// Gap added between the name and the description when the pair is centred.
        /// </summary>
        private const float lineSpacing = 0.4f;

        public AchievesWindow() : base()
        {

        }

        protected override void onCreated()
        {
            base.onCreated();

            mySlider = getChildByName<NISlideArea>("NISlideArea");
            myCollectedText = getChildByName<TextObjectTMP>("CollectedText");
            setup();
        }

        private void setup()
        {
            IGridLayout grid = mySlider.getContentContainer();
            grid.setGridItemTemplate("Data/Windows/AchievesBoxItem");
            grid.setParameters(1, 0, 0.1f, 0.0f);
            grid.setup((uint)AchieveManager.getAchievesCount(), OnProvideView);

            // The text's current content is used as the format string, so this works once per
            // window; after formatting, the placeholder is gone.
            myCollectedText.setText(string.Format(myCollectedText.getText(),AchieveManager.getCompletedAchievesCount() + "/" + AchieveManager.getAchievesCount()));

            mySlider.setContentPosition(0);
        }

        /// <summary>
        /// Example: a name height of 0.3 and a description height of 0.5 give a total of 1.2. The
        /// name's y becomes 0.6 - 0.3 = 0.3 and the description's y becomes -0.6 + 0.5 = -0.1.
        /// </summary>
        void OnProvideView(int id, IWindowControl item)
        {
            Achieve achieve = AchieveManager.getAchieve("achieve" + id);
            BaseObject obj = (BaseObject)item;

            var achieveLogo = obj.getChildByName<MeshAnimatorObject>("achieveLogo");
            var achieveName = obj.getChildByName<TextObjectTMP>("achieveName");
            var achieveDesc = obj.getChildByName<TextObjectTMP>("achieveDesc");

            if (achieve != null)
            {
                achieveName.setText(achieve.getNameKey());
                achieveDesc.setText(achieve.getDescriptionKey());

                float h1 = achieveName.getTextHeight();
                float h2 = achieveDesc.getTextHeight();

                float totalHeight = h1 + h2 + lineSpacing;

                achieveName.transform.localPosition = TransformUtils.WithY(achieveName.transform.localPosition, totalHeight / 2 - h1);
                achieveDesc.transform.localPosition = TransformUtils.WithY(achieveDesc.transform.localPosition, -totalHeight / 2 + h2);

                achieveName.TransformDataComponent.PositionY = totalHeight / 2 - h1;
                achieveDesc.TransformDataComponent.PositionY = -totalHeight / 2 + h2;
                
                if (achieveLogo != null)
                {
                    // Achievements not yet completed show str_achievementsico0 instead of their
                    // own icon.
                    achieveLogo.setMesh(achieve.getCompleted() ? achieve.getIcon() : str_achievementsico0);
                }
            }
            else
            {
                achieveName.setTextAsIs("Achieve" + id + " is not defined");
                achieveDesc.setTextAsIs("Achieve" + id + " is not defined");
            }

            // Every provided row, defined or not, is moved to the SlideArea layer.
            TransformUtils.SetLayer(obj.transform, LayerMask.NameToLayer("SlideArea"));
        }
    }
}
