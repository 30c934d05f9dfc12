/*
 * Fills the level briefing window from the current HermesLevel: numbered title, optional title and
 * description, an icon and up to four task lines. onCreated measures the vertical gap between the
 * title and the description in the layout. initialize uses that gap to keep the description below
 * the title after the title text changes height.
 */
using App.Math;
using AppGlobals;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace hermes.ui
{
    public class LevelStartWindow : UIWindowBase
    {
        /// <summary>
        /// Title whose rendered height decides where the description goes.
        /// </summary>
        private TextObjectTMP myDescriptionTitle;
        private TextObjectTMP myDescriptionText;
        /// <summary>
        /// Layout position of the description; only its Y is replaced on each initialize.
        /// </summary>
        private Vector3 myDescriptionTextPosition;
        private NIButtonMesh myStartButton;
        private float myHeigthBetweenLines;

        public LevelStartWindow()
        {
        }

        protected override void onCreated()
        {
            base.onCreated();

            myDescriptionTitle = getChildByName<TextObjectTMP>("DescriptionTitle");
            myDescriptionText = getChildByName<TextObjectTMP>("DescriptionText");

            myDescriptionTextPosition = myDescriptionText.transform.localPosition;
            // Gap between the bottom of the title and the top of the description as laid out. For
            // example, title Y 100, height 20 and text Y 70 give a gap of 10.
            myHeigthBetweenLines = myDescriptionTitle.transform.localPosition.y - myDescriptionTitle.getTextHeight() - myDescriptionTextPosition.y;
            myStartButton = getChildByName<NIButtonMesh>("StartButton");
            if (myStartButton != null)
            {
                // The start button only hides the window.
                myStartButton.addListener(b => hideNow());
            }
        }

        public void initialize()
        {
            HermesLevel level = LevelObject.getLevelObject() as HermesLevel;
            // For any other level type, the window keeps whatever it showed before.
            if (level == null) 
                return;

            myStartButton.setEnabled(true);
            setTextAsIs("Title", string.Format(Globals.Platform.LocalizeKey(Str.create("%level_number%")), level.getLevelNum().ToString()));

            string windowTitle = level.getLevelWindowTitle();
            if (!string.IsNullOrEmpty(windowTitle))
            {
                myDescriptionTitle.setText(windowTitle);
            }

            string description = level.getLevelWindowDescription();
            if (!string.IsNullOrEmpty(description))
            {
                myDescriptionText.setText(description);
            }

            // Re-anchors the description below the title using the stored gap. With the gap of 10,
            // a title at Y 100 that now measures 40 tall puts the description at Y 50.
            myDescriptionText.transform.localPosition = TransformUtils.WithY(myDescriptionTextPosition, myDescriptionTitle.transform.localPosition.y - myDescriptionTitle.getTextHeight() - myHeigthBetweenLines);

            string iconName = level.getLevelWindowIcon();
            MeshAnimatorObject mesh = getChildByName<MeshAnimatorObject>("Icon");
            if (mesh != null)
            {
                if (!string.IsNullOrEmpty(iconName))
                {
                    mesh.setMesh(Str.create(iconName));
                }
                else
                {
                    // Without a configured icon, the name comes from the level number; level 3
                    // uses levelbriefingico3.
                    mesh.setMesh(Str.create("levelbriefingico" + level.getLevelNum()));
                }
            }

            int taskCount = level.getTasksCount();
            // The layout has four task slots, so tasks past index 3 are not shown.
            for (int i = 0; i < 4; ++i)
            {
                TextObjectTMP taskText = getChildByName<TextObjectTMP>("TaskText" + i);
                MeshAnimatorObject taskIcon = getChildByName<MeshAnimatorObject>("TaskIcon" + i);
                if (i < taskCount)
                {
                    Task task = level.getTask(i);
                    string str = Globals.Platform.Localize(task.getLocalizedName());
                    // A {0} placeholder is filled with the task's first sub-condition value,
                    // formatted as an integer.
                    if (str.Contains("{0}"))
                    {
                        taskText.setText(string.Format(str, StringUtils.formatAsInt(task.getSubCondition(0).getValue())));
                    }
                    else
                    {
                        taskText.setText(str);
                    }
                }

                // Slots beyond the task count are hidden instead of cleared.
                taskText.setActive(i < taskCount);
                taskIcon.setActive(i < taskCount);
            }
        }
    }
}
