/*
 * Builds a drop-down selector out of mesh objects. A main block holds the current item's text and
 * a show-list button. Below it sits a fixed pool of listSize row buttons with text labels, plus
 * scroll-up and scroll-down buttons. The items are kept apart from the rows: row i shows item
 * myFirstVisibleItemIndex + i, and setupDropdownList rewrites row labels, enabled states and
 * visibility from that window and mySelectedItemIndex. Row clicks, scroll buttons, the mouse wheel
 * and setSelectedItem each change the window or the selection and then refresh through
 * setupDropdownList. onCreated builds the layout from the serialized fields, and initialize must
 * supply items before any selection or wheel call reads myAllItems.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.events;
using ni.serialization;
using ni.utils.str;
using ni.ui;
using ni.utils.mesh;
using ni.game.based.text;
using ni.utils.material;
using App.Collections;
using App.Math;
using AppGlobals;

namespace ni.game.based.ui
{
    /// <summary>
    /// isHideList selects the mode. When it is true, the list opens and closes on demand and hides
    /// after a pick or an outside click. When it is false, the list stays open and is refreshed
    /// after each pick.
    /// </summary>
    public class DropDownListMesh : DisplayObject
    {

        /// <summary>
        /// setupDropdownList calls this for each row that currently shows an item. It passes the
        /// row index (0 to listSize - 1), not the item index.
        /// </summary>
        public delegate void OnSetupListItemDelegate(int index, NIButtonMesh button);
        /// <summary>
        /// These Str values are passed to setMesh for the show-list, row and scroll buttons.
        /// onCreated reads them, so they must be set before it runs.
        /// </summary>
        [SerializeField]
        private Str buttonShowList;
        private NIButtonMesh myButtonShowList;
        [SerializeField]
        private Str buttonList;
        [SerializeField]
        private Str buttonScrollUp;
        private NIButtonMesh myButtonScrollUp;
        [SerializeField]
        private Str buttonScrollDown;
        private NIButtonMesh myButtonScrollDown;

        /// <summary>
        /// Number of row buttons, which is the size of the visible window. With 0, onCreated builds
        /// no rows, list plane or scroll buttons.
        /// </summary>
        [SerializeField]
        private int listSize;

        /// <summary>
        /// Full width of the main block and the list. The planes receive half of it as their
        /// half-extent, and labels sit 0.6 units in from the left edge at -componentWidth / 2.
        /// </summary>
        [SerializeField]
        private float componentWidth;

        /// <summary>
        /// onCreated replaces this with a newly built object when listSize &gt; 0.
        /// </summary>
        [SerializeField]
        private BaseObject myList;

        /// <summary>
        /// These two lists run in parallel: entry i of each belongs to row i, counted from the top.
        /// </summary>
        protected List<NIButtonMesh> myDropdownListButtons = new List<NIButtonMesh>();
        protected List<TextObjectTMP> myListButtonTexts = new List<TextObjectTMP>();

        /// <summary>
        /// initialize(List&lt;Str&gt;) stores the caller's list reference rather than a copy. Later
        /// changes to that list therefore appear on the next refresh.
        /// </summary>
        private List<Str> myAllItems;
        /// <summary>
        /// Value of the current selection. If initialize receives an empty list, this keeps its
        /// previous value.
        /// </summary>
        private Str myText = Str.Empty;
        private int mySelectedItemIndex;
        private int myFirstVisibleItemIndex;

        [SerializeField]
        private bool isHideList = true;

        [SerializeField]
        private Str fontStyle;

        private TextObjectTMP myDropdownText;

        private VoidCallback mySelectItemDelegate;
        private OnSetupListItemDelegate mySetupItemButtonDelegate;

        /// <summary>
        /// Held so that setReadOnly can unlisten it and register it again. It is null while
        /// read-only.
        /// </summary>
        private IListenerHolder myClickEventListener;

        public DropDownListMesh() : base() { }

        protected override void onCreated()
        {
            base.onCreated();

            myButtonShowList = BaseObject.createObject<NIButtonMesh>();
            myButtonShowList.name = "ButtonShowList";
            myButtonShowList.setMesh(buttonShowList);

            myButtonShowList.addListener((NIButtonBaseMesh btn) =>
            {
                // When isHideList is false this always opens the list; otherwise it toggles the
                // list based on whether myList is active.
                showList(!isHideList || !myList.isActive());
            });
            myButtonShowList.setOnMouseWheelDelegate(onWheel);
            myDropdownText = BaseObject.createObject<TextObjectTMP>();
            myDropdownText.name = "DropdownText";
            TransformUtils.SetScale(myDropdownText.getRectTransform(), 1f);
            myDropdownText.setAlignment("Left");
            myDropdownText.setFontStyle(fontStyle);
            // Placeholder text, which initialize replaces.
            setDropdownText("DropdownText");
            BaseObject mainBlock = BaseObject.createObject<BaseObject>();
            mainBlock.name = "MainBlock";
            // Half-extents of componentWidth / 2 and half the show button's height make the block
            // exactly one button tall.
            MeshUtils.createPlaneMesh(mainBlock, componentWidth / 2, myButtonShowList.getBoundsSize().y / 2);
            MeshRenderer meshRenderer = mainBlock.GetComponent<MeshRenderer>();
            meshRenderer.material.shader = MaterialUtils.shaderHSBA;
            addChild(mainBlock);
            // The label is inset 0.6 from the block's left edge. The button gets a larger negative
            // z offset than the text, so they stack in a fixed order over the plane.
            mainBlock.addChild(myDropdownText, new Vector3(0.6f - componentWidth / 2, 0, -0.01f));
            // Centring at (componentWidth - buttonWidth) / 2 puts the button's right edge on the
            // block's right edge.
            mainBlock.addChild(myButtonShowList, new Vector3((componentWidth - myButtonShowList.getBoundsSize().x) / 2, 0, -0.02f));
            if (listSize > 0)
            {
                for (int i = 0; i < listSize; ++i)
                {
                    NIButtonMesh button = BaseObject.createObject<NIButtonMesh>();
                    button.name = "ListButton" + i;
                    button.setMesh(buttonList);
                    button.transform.localScale = TransformUtils.WithZ(button.transform.localScale, componentWidth / button.getBoundsSize().x);
                    // A per-iteration copy, because a for loop variable is shared by every lambda;
                    // without it, each row would use the final value of i.
                    int index = i;
                    button.addListener((btn) => {
                        // Row index plus window start gives the item index. For example, row 2
                        // with myFirstVisibleItemIndex 4 selects item 6.
                        setSelectedItemIndex(myFirstVisibleItemIndex + index);
                        if (isHideList)
                        {
                            showList(false);
                        }
                        else
                        {
                            // The list stays open, so refresh it: the newly selected row becomes
                            // disabled and the previous one enabled again.
                            setupDropdownList();
                        }
                        if (mySelectItemDelegate != null)
                        {
                            mySelectItemDelegate();
                        }
                    });
                    myDropdownListButtons.Add(button);
                    TextObjectTMP listText = BaseObject.createObject<TextObjectTMP>();
                    listText.name = "ListText" + i;
                    TransformUtils.SetScale(listText.getRectTransform(), 1f);
                    listText.setAlignment("Left");
                    listText.setFontStyle(fontStyle);
                    listText.setText("ListText" + i, string.Empty);
                    myListButtonTexts.Add(listText);
                }
                myList = BaseObject.createObject<BaseObject>();
                myList.name = "List";
                // position is half the list height. For example, 5 rows that are 0.4 high give
                // 1.0, which makes a 2.0-tall plane.
                float position = listSize * myDropdownListButtons[0].getBoundsSize().y / 2;
                MeshUtils.createPlaneMesh(myList, componentWidth / 2, position);
                meshRenderer = myList.GetComponent<MeshRenderer>();
                meshRenderer.material.shader = MaterialUtils.shaderHSBA;
                // The centre sits half a show button plus half the list below the block's centre,
                // so the list's top edge meets the block's bottom edge.
                addChild(myList, new Vector3(0, -myButtonShowList.getBoundsSize().y/2 - position, -0.01f));
                for (int i = 0; i < listSize; ++i)
                {
                    NIButtonMesh button = myDropdownListButtons[i];
                    TextObjectTMP listText = myListButtonTexts[i];
                    // Row centres are measured down from the top. With position 1.0 and rows 0.4
                    // high, row 0 is at 0.8, row 1 at 0.4 and row 4 at -0.8.
                    float b = position - i * button.getBoundsSize().y - button.getBoundsSize().y / 2;
                    myList.addChild(button, new Vector3(0, b, -0.01f));
                    myList.addChild(listText, new Vector3(0.6f - componentWidth / 2, b, -0.02f));
                }

                myButtonScrollDown = BaseObject.createObject<NIButtonMesh>();
                myButtonScrollDown.name = "ButtonScrollDown";
                myButtonScrollDown.setMesh(buttonScrollDown);
                myButtonScrollDown.addListener((btn) => {
                    // Scrolling stops once the last item is in the bottom row; for example, 12
                    // items and 5 rows allow a window start up to 7. With fewer items than rows
                    // the bound is negative, so nothing scrolls.
                    if (myFirstVisibleItemIndex < myAllItems.Count - myDropdownListButtons.Count)
                    {
                        myFirstVisibleItemIndex++;
                        setupDropdownList();
                    }
                });
                // Bottom-right corner of the list: the right edge is at componentWidth / 2 and the
                // bottom edge at -position.
                myList.addChild(myButtonScrollDown, new Vector3(componentWidth / 2 - myButtonScrollDown.getBoundsSize().x / 2, -position + myButtonScrollDown.getBoundsSize().y / 2, -0.02f));

                myButtonScrollUp = BaseObject.createObject<NIButtonMesh>();
                myButtonScrollUp.name = "ButtonScrollUp";
                myButtonScrollUp.setMesh(buttonScrollUp);
                myButtonScrollUp.addListener((btn) => {
                    if (myFirstVisibleItemIndex > 0)
                    {
                        myFirstVisibleItemIndex--;
                        setupDropdownList();
                    }
                });
                // Top-right corner, placed using the scroll-down button's bounds.
                myList.addChild(myButtonScrollUp, new Vector3(componentWidth / 2 - myButtonScrollDown.getBoundsSize().x / 2, position - myButtonScrollDown.getBoundsSize().y / 2, -0.02f));
            }
            showList(!isHideList);

            // Outside-click closing, active only in hide mode. Clicks on the show button are
            // ignored so that its own toggle is not undone. Any other click that misses the list's
            // box collider, which is added if absent, closes the list.
            myClickEventListener = listenEvents<MouseClickEvent>((evt) =>
            {
                if (!isHideList)
                {
                    return;
                }
                RaycastHit hit;
                if (Globals.Windows.hasCollision(myButtonShowList.getCollider(), out hit))
                {
                    return;
                }
                if (!Globals.Windows.hasCollision(TransformUtils.GetOrAddComponent<BoxCollider>(myList), out hit))
                {
                    showList(false);
                }
            });
        }

        /// <summary>
        /// Read-only mode unlistens outside clicks and hides the show button, so clicking can no
        /// longer open the list. Turning read-only off registers a listener identical to the one
        /// from onCreated, but only if none is held, so repeated calls do not stack listeners.
        /// </summary>
        public void setReadOnly(bool value = true)
        {
            if (value)
            {
                if (myClickEventListener != null)
                {
                    myClickEventListener.unlisten();
                    myClickEventListener = null;
                }
                myButtonShowList.setActive(false);
            }
            else
            {
                if (myClickEventListener == null)
                {
                    myClickEventListener = listenEvents<MouseClickEvent>((evt) =>
                     {
                         if (!isHideList)
                         {
                             return;
                         }
                         RaycastHit hit;
                         if (Globals.Windows.hasCollision(myButtonShowList.getCollider(), out hit))
                         {
                             return;
                         }
                         if (!Globals.Windows.hasCollision(TransformUtils.GetOrAddComponent<BoxCollider>(myList), out hit))
                         {
                             showList(false);
                         }
                     });
                }
                myButtonShowList.setActive(true);
            }
        }

        /// <summary>
        /// A negative wheel value moves toward later items and a positive value toward earlier
        /// ones. Both directions stop at the ends of the list as judged by mySelectedItemIndex,
        /// even in scroll-only mode. The GameSettings flag chooses between changing the selection
        /// and notifying mySelectItemDelegate, or only scrolling the open list.
        /// </summary>
        private void onWheel(float mouseWheel)
        {
            if (mouseWheel < 0 && mySelectedItemIndex < myAllItems.Count - 1)
            {
                if (GameSettings.DropDownListMeshSelectOnScroll())
                {
                    setSelectedItemIndex(mySelectedItemIndex + 1);
                    // update list if visible
                    if (myList != null && myList.isActiveDeeply())
                    {
                        // The window moves only when the new selection lands one past the bottom
                        // row. For example, with 5 rows and a window starting at 0, moving the
                        // selection from 4 to 5 shifts the window to start at 1.
                        if (myFirstVisibleItemIndex < myAllItems.Count - myDropdownListButtons.Count &&
                            mySelectedItemIndex == myFirstVisibleItemIndex + myDropdownListButtons.Count)
                        {
                            myFirstVisibleItemIndex++;
                        }
                        setupDropdownList();
                    }
                    if (mySelectItemDelegate != null)
                    {
                        mySelectItemDelegate();
                    }
                }
                else
                {
                    // ONLY scroll list if shown
                    if (myList != null && myList.isActiveDeeply())
                    {
                        // Scroll-only mode moves the window but leaves the selection unchanged.
                        if (myFirstVisibleItemIndex < myAllItems.Count - myDropdownListButtons.Count)
                        {
                            myFirstVisibleItemIndex++;
                        }
                        setupDropdownList();
                    }
                }
            }
            else if (mouseWheel > 0 && mySelectedItemIndex > 0)
            {
                if (GameSettings.DropDownListMeshSelectOnScroll())
                {
                    setSelectedItemIndex(mySelectedItemIndex - 1);
                    // update list if visible
                    if (myList != null && myList.isActiveDeeply())
                    {
                        // This mirrors the downward case: the selection has moved to just above
                        // the top row. For example, with the window at 3, moving the selection
                        // from 3 to 2 shifts the window to 2.
                        if (myFirstVisibleItemIndex > 0 &&
                            mySelectedItemIndex + 1 == myFirstVisibleItemIndex)
                        {
                            myFirstVisibleItemIndex--;
                        }
                        setupDropdownList();
                    }
                    if (mySelectItemDelegate != null)
                    {
                        mySelectItemDelegate();
                    }
                }
                else
                {
                    if (myList != null && myList.isActiveDeeply())
                    {
                        if (myFirstVisibleItemIndex > 0)
                        {
                            myFirstVisibleItemIndex--;
                        }
                        setupDropdownList();
                    }
                }
            }
        }

        public void setDropdownText(string text)
        {
            myDropdownText.setTextAsIs(text);
            // The left inset is reapplied every time the text changes.
            myDropdownText.transform.localPosition = new Vector3(0.6f - componentWidth / 2, 0, -0.01f);
        }

        public Str getSelectedItem()
        {
            return myText;
        }

        /// <summary>
        /// An item that IndexOf does not find (-1) is ignored. Otherwise the window starts at the
        /// item, or near the end at the last full window, clamped to 0. For example, with 10 items
        /// and 5 rows, item 3 shows 3..7 and item 8 shows 5..9. Unlike a row click, this does not
        /// call mySelectItemDelegate.
        /// </summary>
        public void setSelectedItem(Str item)
        {
            int idx = myAllItems.IndexOf(item);
            if (idx > -1)
            {
                setSelectedItemIndex(idx);
                if (idx < myAllItems.Count - myDropdownListButtons.Count)
                {
                    myFirstVisibleItemIndex = idx;
                }
                else
                {
                    myFirstVisibleItemIndex = myAllItems.Count - myDropdownListButtons.Count;
                    if (myFirstVisibleItemIndex < 0)
                    {
                        myFirstVisibleItemIndex = 0;
                    }
                }
                setupDropdownList();
            }
        }

        public int getSelectedItemIndex()
        {
            return mySelectedItemIndex;
        }

        /// <summary>
        /// There is no range check, so an index outside myAllItems throws from the list indexer.
        /// Only the stored selection and the main text change; the rows are not refreshed and the
        /// delegate is not called.
        /// </summary>
        public void setSelectedItemIndex(int index)
        {
            mySelectedItemIndex = index;
            myText = myAllItems[mySelectedItemIndex];
            setDropdownText(myText.String);
        }

        public Str getItem(int index)
        {
            return myAllItems[index];
        }

        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public List<Str> getAllItems()
        {
            return myAllItems;
        }

        /// <summary>
        /// The initialize overloads convert their input into a List&lt;Str&gt; and forward it to
        /// initialize(List&lt;Str&gt;).
        /// </summary>
        public void initialize(List<string> allItems)
        {
            List<Str> items = new List<Str>();
            for (int i = 0; i < allItems.Count; i++)
            {
                items.Add(Str.create(allItems[i]));
            }
            initialize(items);
        }

        public void initialize(string[] allItems)
        {
            List<Str> items = new List<Str>();
            for (int i = 0; i < allItems.Length; i++)
            {
                items.Add(Str.create(allItems[i]));
            }
            initialize(items);
        }

        public void initialize(UnorderedList<Str> allItems)
        {
            initialize(allItems.CopyTo(new List<Str>()));
        }


        public void initialize(Str[] allItems)
        {
            initialize(new List<Str>(allItems));
        }


        /// <summary>
        /// Resets the window and the selection to the first item and refreshes the rows before
        /// setting the main text.
        /// </summary>
        public void initialize(List<Str> allItems)
        {
            myAllItems = allItems;
            myFirstVisibleItemIndex = 0;
            mySelectedItemIndex = 0;
            setupDropdownList();
            if (myAllItems.Count > 0)
            {
                myText = getItem(mySelectedItemIndex);
            }
            setDropdownText(myText.String);
        }

        public void setOnSelectItemDelegate(VoidCallback selectItemDelegate)
        {
            mySelectItemDelegate = selectItemDelegate;
        }

        /// <summary>
        /// Activation, hover-collider registration and update registration happen only while this
        /// object is active in the hierarchy. The window always resets to the top and the rows
        /// refresh, so reopening shows the first items even when the selection is further down.
        /// Nothing happens when myList is null.
        /// </summary>
        public void showList(bool isVisible)
        {
            if (myList != null)
            {
                if (isVisible)
                {
                    // re-checking, 'cause the list could be set to active by default in prefab
                    if (isActiveDeeply())
                    {
                        myList.setActive(true);
                        myList.registerHoverCollider(TransformUtils.GetOrAddComponent<BoxCollider>(myList), null);
                        myList.registerForUpdates();
                    }
                    myFirstVisibleItemIndex = 0;
                    setupDropdownList();
                }
                else
                {
                    myList.setActive(false);
                    myList.clearHoverCollider();
                    myList.unRegisterForUpdates();
                }
            }
        }

        /// <summary>
        /// Keys must match those read in _unSerializeImpl; buttonList is stored under
        /// buttonForList.
        /// </summary>
        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            serializer.add("buttonShowList", buttonShowList);
            serializer.add("buttonScrollUp", buttonScrollUp);
            serializer.add("buttonScrollDown", buttonScrollDown);
            serializer.add("fontStyle", fontStyle);
            serializer.add("buttonForList", buttonList);
            serializer.add("componentWidth", componentWidth);
            serializer.add("listSize", listSize);
            serializer.add("hideList", isHideList);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // The base class is read without calling onCreated, which runs only after this class's
            // fields are restored, because it builds the layout from them. Missing keys default to
            // a width of 0.1, five rows, and hide mode.
            base._unSerializeImpl(serializer, false);
            buttonShowList = serializer.getStr("buttonShowList");
            buttonScrollUp = serializer.getStr("buttonScrollUp");
            buttonScrollDown = serializer.getStr("buttonScrollDown");
            fontStyle = serializer.getStr("fontStyle");
            buttonList = serializer.getStr("buttonForList");
            componentWidth = serializer.getFloat("componentWidth", 0.1f);
            listSize = serializer.getInt("listSize", 5);
            isHideList = serializer.getBool("hideList", true);
            if (callOnCreate)
            {
                onCreated();
            }
        }

        public void setOnSetupItemButtonDelegate(OnSetupListItemDelegate setupListItemDelegate)
        {
            mySetupItemButtonDelegate = setupListItemDelegate;
        }

        /// <summary>
        /// Nothing happens before initialize. Rows past the end of the items are hidden along with
        /// their labels, and each shown label is moved to its row's current y.
        /// </summary>
        private void setupDropdownList()
        {
            if (myAllItems == null)
            {
                return;
            }
            for (int i = 0; i < myDropdownListButtons.Count; ++i)
            {
                // Gives the mouse wheel the same effect over a row as over the show button.
                myDropdownListButtons[i].setOnMouseWheelDelegate(onWheel);
                // The row that shows the selection is disabled so it cannot be picked again. For
                // example, selection 6 with window start 4 disables row 2; a selection outside the
                // window disables no row.
                if (i == mySelectedItemIndex - myFirstVisibleItemIndex)
                {
                    myDropdownListButtons[i].setEnabled(false);
                }
                else
                {
                    myDropdownListButtons[i].setEnabled(true);
                }
                if (myFirstVisibleItemIndex + i < myAllItems.Count)
                {
                    myDropdownListButtons[i].setActive(true);
                    myListButtonTexts[i].setTextAsIs(getItem(myFirstVisibleItemIndex + i).String);
                    myListButtonTexts[i].setActive(true);
                    myListButtonTexts[i].transform.localPosition = new Vector3(0.6f - componentWidth / 2, myDropdownListButtons[i].transform.localPosition.y, -0.02f);
                    if (mySetupItemButtonDelegate != null)
                    {
                        mySetupItemButtonDelegate(i, myDropdownListButtons[i]);
                    }
                }
                else
                {
                    myDropdownListButtons[i].setActive(false);
                    myListButtonTexts[i].setActive(false);
                }
            }
        }
    }
}
