/*
 * Scrollable list that shows BaseObject items one after another from a first visible index. Items
 * are laid out along X or Y, each with its own size, and the layout stops once it passes the far
 * edge of displaySize. The window path, display size and orientation come from serialized data,
 * and onCreated needs them to load the layout and lay out the items. The scroll bar and the up and
 * down buttons only move firstVisibleIndex and lay the items out again. The mouse wheel is active
 * only while the pointer is over the background sprite.
 */
using App.Collections;
using AppGlobals;
using ni.game.based;
using ni.game.based.ui;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using System.Collections.Generic;
using UnityEngine;

namespace EditorPanels {
    public class SequenceScrollContainer : DisplayObject {
        private Str windowPath;
        private UIWindowBaseObject containerWindow;
        private NIScroll scroll;
        /// <summary>
        /// Index of the first item placed; the scroll bar and buttons keep it between 0 and Count -
        /// 1.
        /// </summary>
        private int firstVisibleIndex;
        private NIButton upButton;
        private NIButton downButton;
        private BaseObject itemsContainer;

        private bool isHorizontal;
        /// <summary>
        /// Display order of the items. Every entry has a matching size in itemSizes, because both
        /// are added and removed together.
        /// </summary>
        private readonly List<BaseObject> items = new List<BaseObject>();
        private readonly HashMap<BaseObject, float> itemSizes = new HashMap<BaseObject, float>();
        private SpriteObject background;
        private float displaySize;

        protected override void onCreated() {
            base.onCreated();
            this.containerWindow = Globals.Windows.createAsControl<UIWindowBaseObject>("container");
            this.containerWindow.loadFromFile(this.windowPath);
            this.addChild(this.containerWindow, default(Vector3), false);
            this.scroll = this.getChildByName<NIScroll>("Scroll");
            if (this.scroll != null) {
                this.scroll.setChangeScrollDelegate(this.OnScrollChanged);
                this.scroll.setPercentage(0F);
            }

            this.downButton = this.getChildByName<NIButton>("ButtonDown");
            if (this.downButton != null) {
                this.downButton.addListener(this.OnDownPressed);
            }

            this.upButton = this.getChildByName<NIButton>("ButtonUp");
            if (this.upButton != null) {
                this.upButton.addListener(this.OnUpPressed);
            }

            this.itemsContainer = this.getChildByName<BaseObject>("Container");
            this.background = this.getChildByName<SpriteObject>("SpriteBack");
            // When the layout enables the wheel, it is switched off and then on again only while
            // the pointer is over the background, so the wheel scrolls this list only on hover.
            if (this.background != null && this.scroll != null && this.scroll.getWheelEnabled()) {
                this.scroll.setWheelEnabled(false);
                this.background.addOnRaycastEnterDelegate(this.EnableWheel);
                this.background.addOnRaycastLeaveDelegate(this.DisableWheel);
            }

            this.ResetLayout();
        }

        public void AddItem(BaseObject item, float size) {
            // Added items start hidden; LayoutItems decides which become visible.
            item.setActive(false);
            this.items.Add(item);
            this.itemSizes.Put(item, size);
            this.itemsContainer.addChild(item, default(Vector3), false);
            this.LayoutItems();
        }

        /// <remarks>
        /// Удаление элемента из списка
        /// </remarks>
        public void RemoveItem(BaseObject item) {
            // The item is hidden and forgotten, but it stays a child of the container and is not
            // destroyed.
            item.setActive(false);
            this.items.Remove(item);
            this.itemSizes.Remove(item);
            this.LayoutItems();
        }

        public void InsertItem(int index, BaseObject item, float size) {
            item.setActive(false);
            // The index must be between 0 and Count, or List.Insert throws.
            this.items.Insert(index, item);
            this.itemSizes.Put(item, size);
            this.itemsContainer.addChild(item, default(Vector3), false);
            this.LayoutItems();
        }

        public int IndexOfItem(BaseObject item) {
            var capturedItem = item;
            return this.items.IndexOf(capturedItem);
        }

        /// <remarks>
        /// Активирует контейнер итемов и сбрасывает прокрутку
        /// </remarks>
        public void ResetLayout() {
            if (this.itemsContainer != null) {
                // The container is activated only when this object is active in the hierarchy; the
                // scroll position is reset in either case.
                if (this.isActiveDeeply()) {
                    this.itemsContainer.setActive(true);
                    this.itemsContainer.registerForUpdates();
                }

                this.firstVisibleIndex = 0;
                this.LayoutItems();
            }
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("windowPath", this.windowPath.String);
            serializer.add("displaySize", this.displaySize);
            serializer.add("isHorizontal", this.isHorizontal);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool create) {
            // The base is called with create set to false. onCreated runs here only after
            // windowPath, displaySize and isHorizontal are read, because it loads windowPath and
            // lays out with those values.
            base._unSerializeImpl(serializer, false);
            this.windowPath = serializer.getStr("windowPath");
            this.displaySize = serializer.getFloat("displaySize", 0);
            this.isHorizontal = serializer.getBool("isHorizontal", false);
            if (create)
                this.onCreated();
        }

        private float GetStartOffset() {
            // Layout starts at the left edge (-displaySize/2) when horizontal and at the top edge
            // (+displaySize/2) when vertical.
            return this.isHorizontal ? this.displaySize / (-2) : this.displaySize / 2;
        }

        /// <remarks>
        /// Располагает инстансы один за другим, начиная с первого видимого итема
        /// </remarks>
        private void LayoutItems() {
            var itemList = this.items;
            if (itemList is null)
                return;
            float capturedValue = this.GetStartOffset();
            for (int i = 0; i < itemList.Count; i++) {
                itemList[i].setActive(false);
            }

            for (int i = this.firstVisibleIndex; i < itemList.Count; i++) {
                float captured = this.itemSizes.GetValue(itemList[i]);
                itemList[i].setActive(true);
                if (this.isHorizontal) {
                    itemList[i].transform.localPosition = new Vector3(capturedValue + captured / 2, 0f, -0.01F);
                    capturedValue += captured;
                    if (capturedValue > this.displaySize / 2)
                        break;
                } else {
                    itemList[i].transform.localPosition = new Vector3(0f, capturedValue - captured / 2, -0.01F);
                    capturedValue -= captured;
                    if (capturedValue < this.displaySize / (-2))
                        break;
                }
            }
        }

        /// <remarks>
        /// Очистка списка итемов
        /// </remarks>
        public void ClearItems() {
            // Only the lists are emptied; items are not hidden, detached or destroyed, and the
            // layout is not redone.
            this.items.Clear();
            this.itemSizes.Clear();
            this.firstVisibleIndex = 0;
        }

        private void OnScrollChanged() {
            // The percentage maps to an index and is clamped to [0, Count - 1]. For example, 0.5
            // of 7 items gives 3, and 1.0 gives 7, which is clamped to 6. An empty list yields -1,
            // which is clamped to 0.
            int val = (int) (this.scroll.getPercentage() * this.items.Count);
            if (val >= this.items.Count) {
                val = this.items.Count - 1;
            }

            if (val < 0) {
                val = 0;
            }

            if (this.firstVisibleIndex != val) {
                this.firstVisibleIndex = val;
                this.LayoutItems();
            }
        }

        private void OnDownPressed(NIButtonBase button) {
            // Scrolling down can continue until the last item is the first one shown.
            if (this.firstVisibleIndex < this.items.Count - 1) {
                this.firstVisibleIndex++;
                this.LayoutItems();
            }
        }

        private void OnUpPressed(NIButtonBase button) {
            if (this.firstVisibleIndex > 0) {
                this.firstVisibleIndex--;
                this.LayoutItems();
            }
        }

        private void EnableWheel() {
            this.scroll.setWheelEnabled(true);
        }

        private void DisableWheel() {
            this.scroll.setWheelEnabled(false);
        }
    }
}
