/*
 * Dropdown of the dots passed to PopulateDots, with a "<< Select dot >>" placeholder at index 0,
 * so a dropdown index is always the dot's list index plus 1. Choosing an entry selects that dot
 * through CheatController; choosing the placeholder reselects the entity. A DotSelectedEvent moves
 * the dropdown to the matching entry.
 */
using System.Collections.Generic;
using AppGlobals;
using EditorFactories;
using Events;
using ni.game.based.ui;
using ni.game.spots;
using ni.ui;
using ni.utils.str;

namespace EditorPanels
{
    public class DotsListPanel : FoldablePanel
    {
        private static readonly Str PanelName = Str.create("Data/windows/EditorDotsListPanel");
        private static readonly Str nothing = Str.create("<< Select dot >>");
        private PreviewDropdownList myDotsList;
        private List<Dot> myDots;

        public DotsListPanel()
        {
            componentName = "DotsComponent";
        }

        protected override void onCreated()
        {
            panel = Globals.Windows.createAsControl<UIWindowBaseObject>("DotsListPanel");
            panel.loadFromFile(PanelName);
            addChild(panel);

            base.onCreated();

            myDotsList = getChildByName<PreviewDropdownList>("DotsList");
            myDotsList.setOnSelectItemDelegate(onSelectDot);

            listenEvents<DotSelectedEvent>(OnDotSelectedEvent);
        }

        public void PopulateDots(List<Dot> dots)
        {
            // When the panel is folded it returns before storing the list, so myDots keeps the
            // previous list.
            if (UpdateFolding())
                return;

            myDots = dots;

            var items = new List<Str>();
            items.Add(nothing);
            for (var i = 0; i < dots.Count; i++)
            {
                // Builds each entry from the dot's data, a hidden marker and its id. For example,
                // data "door", hidden, id 7 gives "door (hidden) id#7".
                items.Add(Str.create(string.Concat(dots[i].myData, dots[i].myIsVisibleInEditor ? string.Empty : " (hidden)",
                                     " id#", dots[i].myId)));
            }

            myDotsList.initialize(items);

            Dot selectedDot = CheatController.GetKeyCheats().selectedDot;
            // A selected dot that is not in this list leaves the dropdown as initialized; the
            // placeholder is chosen only when no dot is selected.
            if (selectedDot != null)
            {
                int i = myDots.IndexOf(selectedDot);
                if (i != -1)
                {
                    myDotsList.setSelectedItemIndex(i + 1);
                }
            }
            else
            {
                myDotsList.setSelectedItemIndex(0);
            }
        }

        void onSelectDot()
        {
            Entity currLvl = CheatController.GetKeyCheats().GetSingleSelected();
            if (currLvl == null)
                return;

            var si = myDotsList.getSelectedItemIndex();
            // si - 1 undoes the placeholder offset; index 0 (the placeholder) falls through to
            // selecting the entity itself.
            if (si > 0)
            {
                var dot = myDots[si - 1];
                CheatController.GetKeyCheats().SelectDotSpot(dot);
            }
            else
            {
                CheatController.GetKeyCheats().SelectSingle(currLvl);
            }
        }

        void OnDotSelectedEvent(DotSelectedEvent evt)
        {
            // myDots is null until the first unfolded PopulateDots call, and events received
            // before then are ignored.
            if (myDots != null)
            {
                var i = myDots.IndexOf(evt.dot);
                if (i != -1)
                {
                    myDotsList.setSelectedItemIndex(i + 1);
                }
            }
        }
    }
}
