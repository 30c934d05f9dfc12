/*
 * Base panel that can collapse into a one-line folded bar. A subclass creates and loads panel, and
 * then calls base.onCreated. That call looks for a "FoldingButton" and, if one is found, creates a
 * FoldedComponentPanel as wide as panel. The fold state is stored in EditorConfig under
 * componentName + "_Folded". The fold and unfold buttons only write that key and fire
 * ComponentFoldedEvent or ComponentUnfoldedEvent; the visible swap happens when UpdateFolding
 * runs.
 */
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;
using ni.game.based;
using ni.ui;
using ni.utils.str;

namespace EditorPanels
{
    public class FoldablePanel : DisplayObject
    {
        protected UIWindowBaseObject panel;
        protected FoldedComponentPanel foldedPanel;
        protected string componentName = string.Empty;
        protected bool hasFoldButton = true;

        /// <summary>
        /// panel must already be assigned, because its window size sets the folded bar's width.
        /// </summary>
        protected override void onCreated()
        {
            if (getChildByName<ni.game.based.ui.NIButton>("FoldingButton") != null)
            {
                getChildByName<ni.game.based.ui.NIButton>("FoldingButton")
                    .addListener(OnUnfoldingPanel);
            }
            else
            {
                hasFoldButton = false;
            }

            if (hasFoldButton)
            {
                foldedPanel = FoldedComponentPanel.CreateFolded(componentName, panel.getWindowSize().x);
                addChild(foldedPanel);
            }
        }

        public float GetWidth()
        {
            return panel.getWindowSize().x;
        }

        /// <summary>
        /// The height follows the stored flag rather than which child is active, so it matches what
        /// the next UpdateFolding will show.
        /// </summary>
        public float GetHeight()
        {
            bool isFolded = EditorConfig.GetBool(componentName + "_Folded", false);
            return isFolded ? foldedPanel.GetHeight() : panel.getWindowSize().y;
        }

        /// <summary>
        /// Applies the stored fold state to the two children and returns it, so callers can skip
        /// filling content that is hidden.
        /// </summary>
        protected bool UpdateFolding()
        {
            bool isFolded = EditorConfig.GetBool(componentName + "_Folded", false);
            if (hasFoldButton)
            {
                foldedPanel.setActive(isFolded);
                panel.setActive(!isFolded);
            }
            return isFolded;
        }

        /// <summary>
        /// Empty hooks for subclasses; PanelStack.SetAllFolded calls OnFoldChanged on each panel.
        /// </summary>
        public virtual void OnFoldChanged(bool selected)
        {
        }

        public virtual void apply()
        {
        }

        void OnUnfoldingPanel(ni.game.based.ui.NIButtonBase button)
        {
            EditorConfig.SetBool(componentName + "_Folded", true, true);
            Globals.Events.fireEvent(new ComponentFoldedEvent(componentName));
        }
    }
}

namespace Events
{
    public class ComponentFoldedEvent : ni.events.AbstractEvent
    {
        public string ComponentName;

        public ComponentFoldedEvent(string p_sourceComponentName)
        {
            ComponentName = p_sourceComponentName;
        }
    }

    public class ComponentUnfoldedEvent : ni.events.AbstractEvent
    {
        public string ComponentName;

        public ComponentUnfoldedEvent(string p_sourceComponentName)
        {
            ComponentName = p_sourceComponentName;
        }
    }
}

namespace EditorPanels
{
    /// <summary>
    /// Folded bar created as a window named "&lt;componentName&gt;_Folded". Its big button unfolds
    /// the component, and the small button is repositioned to the bar's width.
    /// </summary>
    public class FoldedComponentPanel : ni.ui.UIWindowBaseObject
    {
        private static readonly Str myFilePath = Str.create("Data/windows/EditorFoldedComponentPanel");

        private ni.game.based.ui.NIButtonMesh myUnfoldingButtonBig;
        private ni.game.based.ui.NIButtonMesh myUnfoldingButtonSmall;
        private ni.game.based.text.TextObjectTMP myLabel;

        private string myComponentName;

        public static FoldedComponentPanel CreateFolded(string p_componentName, float p_width)
        {
            FoldedComponentPanel panel =
                Globals.Windows.createAsControl<FoldedComponentPanel>($"{p_componentName}_Folded");
            panel.loadFromFile(myFilePath);
            panel.SetLabel(p_componentName);
            panel.SetWidth(p_width);
            return panel;
        }

        protected override void onCreated()
        {
            base.onCreated();
            myLabel = getChildByName<ni.game.based.text.TextObjectTMP>("ComponentLabel");
            myUnfoldingButtonBig = getChildByName<ni.game.based.ui.NIButtonMesh>("UnfoldingButton");
            myUnfoldingButtonSmall = getChildByName<ni.game.based.ui.NIButtonMesh>("UnfoldingButtonSmall");
            // The small button loses its hover collider and gets no listener; only the big button
            // reacts to clicks.
            myUnfoldingButtonSmall.clearHoverCollider();

            myUnfoldingButtonBig.addListener(OnUnfoldButtonPressed);
        }

        public float GetHeight()
        {
            return myUnfoldingButtonBig.getBoundsSize().y;
        }

        public void SetWidth(float width)
        {
            // Sets the X scale to the target width over the current bounds width. For example, a
            // width of 4 with a bounds width of 2 gives 2.
            myUnfoldingButtonBig.transform.localScale = TransformUtils.WithX(myUnfoldingButtonBig.transform.localScale,
                width / myUnfoldingButtonBig.getBoundsSize().x);
            // x = width/2 - smallWidth/2. For example, a width of 4 and a small button 0.5 wide
            // gives 1.75.
            myUnfoldingButtonSmall.transform.localPosition =
                TransformUtils.WithX(myUnfoldingButtonSmall.transform.localPosition,
                    width / 2f - myUnfoldingButtonSmall.getBoundsSize().x / 2f);
        }

        public void SetLabel(string p_componentName)
        {
            myLabel.setTextAsIs(p_componentName);
            myComponentName = p_componentName;
        }

        void OnUnfoldButtonPressed(ni.game.based.ui.NIButtonBaseMesh button)
        {
            EditorConfig.SetBool(myComponentName + "_Folded", false, true);
            Globals.Events.fireEvent(new ComponentUnfoldedEvent(myComponentName));
        }
    }
}
