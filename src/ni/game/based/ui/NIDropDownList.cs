/*
 * Drives a dropdown list built from a window file: it loads the layout, finds its text, scroll,
 * toggle button, arrow buttons, background and a numbered run of item buttons, and wires them
 * together. The item list from initialize is shown through a fixed set of button slots, with
 * myFirstVisibleItemIndex as the offset of the first slot. Scrolling, the arrows and the wheel
 * change that offset or the selection, then setupDropdownList redraws the slots. setupWindowPath
 * or deserialization must set myWindowPath before onCreated, because onCreated loads the window
 * from it.
 */
namespace ni.game.based.ui
{
	using App.Collections;
	using App.Math;
	using AppGlobals;
	using System.Collections.Generic;
	using UnityEngine;
	
	using ni.utils.str;
	using ni.serialization;
	using ni.ui;
	using ni.events;
	using ni.game.based;
	using ni.game.based.text;
	
	public class NIDropDownList : DisplayObject
	{
		/**
		 * Default constructor
		 */
		public NIDropDownList() 
			: base()
		{
			
		}

		protected override void onCreated()
		{
			base.onCreated();

			myDropdownList = Globals.Windows.createAsControl<UIWindowBaseObject>("dropdownList");
			myDropdownList.loadFromFile(myWindowPath);
			addChild(myDropdownList);
			
			myDropdownText = getChildByName<TextObjectTMP>("DropdownText");
			
			myDropdownScroll = getChildByName<NIScroll>("DropdownScroll");
			if (myDropdownScroll != null)
			{
				myDropdownScroll.setChangeScrollDelegate(delegate
				{
					// Maps the scroll percentage onto the first visible item; percentage 1 is the
					// top. Example: 10 items, 4 slots, percentage 0.25 gives (0.75 * 6) = 4.5,
					// truncated to 4. With fewer items than slots the product is negative and is
					// clamped to 0 below.
					int newFirstVisibleItemIndex = (int)((1 - myDropdownScroll.getPercentage()) * (myAllItems.Count-myDropdownListButtons.Count));
					if (newFirstVisibleItemIndex >= myAllItems.Count) {
						newFirstVisibleItemIndex = myAllItems.Count-1;
					}
					if (newFirstVisibleItemIndex < 0) {
						newFirstVisibleItemIndex = 0;
					}
					
					// Redraws only when the offset really changes, since the scroll calls this
					// delegate on every drag step.
					if (myFirstVisibleItemIndex != newFirstVisibleItemIndex) {
						myFirstVisibleItemIndex = newFirstVisibleItemIndex;
						setupDropdownList();
					}
				});
			}
			
			myDropdownButton = getChildByName<NIButton>("DropdownButton");
			if (myDropdownButton != null)
			{
				myDropdownButton.addListener(delegate(NIButtonBase btn)
				{
					// If the list never hides it is always shown; otherwise this toggles it from
					// the background's current visibility.
					showList(!myIsHideList || !myDropdownBack1.isActiveDeeply());
				});
			
				myDropdownButton.setOnMouseWheelDelegate(delegate(float mouseWheel)
				{
					onWheel(mouseWheel);
				});
			
			}
			
			// Collects DropdownListButton0, DropdownListButton1 and so on, stopping at the first
			// missing number, so slot indices match the name suffixes.
			while (true) {
				NIButton btn = getChildByName<NIButton>("DropdownListButton"+myDropdownListButtons.Count);
				// Next button is not found, break
				if (btn == null) {
					break;
				}
				// Copied into a local for each pass so every listener keeps its own slot number
				// instead of the final count.
				int btnCount = myDropdownListButtons.Count;
				btn.addListener(delegate(NIButtonBase btn2)
				{
					setSelectedItemIndex(myFirstVisibleItemIndex+btnCount);
					if (myIsHideList) {
						showList(false);
					}
					else {
						setupDropdownList();
					}
					
					if (mySelectItemDelegate != null) {
						mySelectItemDelegate();
					}
				});

				btn.setOnMouseWheelDelegate(delegate(float mouseWheel)
				{
					myDropdownScroll.setPercentage(myDropdownScroll.getPercentage()+mouseWheel);
				});

				myDropdownListButtons.Add(btn);
			}
			
			myDropdownButtonDown = getChildByName<NIButton>("DropdownButtonDown");
			if (myDropdownButtonDown != null)
			{
				myDropdownButtonDown.addListener(delegate(NIButtonBase btn)
				{
					if (myFirstVisibleItemIndex < myAllItems.Count-myDropdownListButtons.Count) {
						myFirstVisibleItemIndex++;
						setupDropdownList();
					}
				});
			}
			
			myDropdownButtonUp = getChildByName<NIButton>("DropdownButtonUp");
			if (myDropdownButtonUp != null)
			{
				myDropdownButtonUp.addListener(delegate(NIButtonBase btn)
				{
					if (myFirstVisibleItemIndex > 0) {
						myFirstVisibleItemIndex--;
						setupDropdownList();
					}
				});
			}
			
			myDropdownBack1 = getChildByName<SpriteObject>("DropdownBack1");
			// When the scroll has wheel input, it is turned on only while the pointer is over the
			// background, so the wheel scrolls the list only when hovering it.
			if (myDropdownBack1 != null && myDropdownScroll != null && myDropdownScroll.getWheelEnabled()) {
				myDropdownScroll.setWheelEnabled(false);
				myDropdownBack1.addOnRaycastEnterDelegate(delegate() {
					myDropdownScroll.setWheelEnabled(true);
				});
				myDropdownBack1.addOnRaycastLeaveDelegate(delegate() {
					myDropdownScroll.setWheelEnabled(false);
				});
			}
			
			showList(!myIsHideList);
			
			// Closes an open hiding list on a click outside the background; clicks on the dropdown
			// button are skipped because its own listener already toggles the list.
			myClickEventListener = listenEvents<MouseClickEvent>(delegate(MouseClickEvent evt)
			{
				if (!myIsHideList) {
					return;
				}
				RaycastHit hit;
				if (Globals.Windows.hasCollision(myDropdownButton.getCollider(), out hit)) {
					return;
				}
				if (!Globals.Windows.hasCollision(TransformUtils.GetOrAddComponent<BoxCollider>(myDropdownBack1), out hit)) {
					// Hide list by click on outside
					showList(false);
				}
			});
		}
		
		/// <summary>
		/// Read-only removes the outside-click listener and hides the toggle button; clearing it
		/// restores both, adding the listener only if none is held.
		/// </summary>
		public void setReadOnly(bool value = true)
		{
			if (value) {
				if (myClickEventListener != null) {
					myClickEventListener.unlisten();
					myClickEventListener = null;
				}
				myDropdownButton.setActive(false);
			}
			else {
				if (myClickEventListener == null) {
					myClickEventListener = listenEvents<MouseClickEvent>(delegate(MouseClickEvent evt)
					{
						if (!myIsHideList) {
							return;
						}
						RaycastHit hit;
						if (Globals.Windows.hasCollision(myDropdownButton.getCollider(), out hit)) {
							return;
						}
						if (!Globals.Windows.hasCollision(TransformUtils.GetOrAddComponent<BoxCollider>(myDropdownBack1), out hit)) {
							// Hide list by click on outside
							showList(false);
						}
					});
				}
				myDropdownButton.setActive(true);
			}
		}
		
		private void onWheel(float mouseWheel)
		{
			// Negative wheel moves to the next item, positive to the previous one; with no
			// selection (-1), wheel down selects item 0.
			if (mouseWheel < 0 && mySelectedItemIndex < myAllItems.Count-1)
			{
				setSelectedItemIndex(mySelectedItemIndex+1);
				// Setup dropdown list if visible
				if (myDropdownBack1 != null && myDropdownBack1.isActiveDeeply()) {
					setupDropdownList();
				}
				
				if (mySelectItemDelegate != null) {
					mySelectItemDelegate();
				}
			}
			else if (mouseWheel > 0 && mySelectedItemIndex > 0)
			{
				setSelectedItemIndex(mySelectedItemIndex-1);
				// Setup dropdown list if visible
				if (myDropdownBack1 != null && myDropdownBack1.isActiveDeeply()) {
					setupDropdownList();
				}
				
				if (mySelectItemDelegate != null) {
					mySelectItemDelegate();
				}
			}
		}

		public void setDropdownText(string text)
		{
			myDropdownText.setTextAsIs(text);
		}
		

		/// <summary>
		/// onCreated runs again here so the window is loaded from the new path.
		/// </summary>
		public void setupWindowPath(Str windowPath)
		{
			myWindowPath = windowPath;
			onCreated();
		}
		
		public Str getSelectedItem()
		{
			return myText;
		}
		
		public void setSelectedItem(Str item)
		{
			// Items not found in the list are ignored and the selection stays as it was.
			int newSelectedItemIndex = myAllItems.IndexOf(item);
			if (newSelectedItemIndex > -1) {
				setSelectedItemIndex(newSelectedItemIndex);
			}
		}

		public int getSelectedItemIndex()
		{
			return mySelectedItemIndex;
		}

		/// <summary>
		/// The index must lie inside the item list; List indexing throws otherwise, and -1 cannot
		/// be set here.
		/// </summary>
		public void setSelectedItemIndex(int index)
		{
			mySelectedItemIndex = index;
			myText = myAllItems[mySelectedItemIndex];
			myDropdownText.setTextAsIs(myText.String);
		}
		
		public Str getItem(int index)
		{
			// The index is a slot number, relative to the first visible item.
			return myAllItems[myFirstVisibleItemIndex+index];
		}

		
		/// <summary>
		/// Resets the view to the top with no selection and empty text; the other overloads convert
		/// their input to a List&lt;Str&gt; and end up here.
		/// </summary>
		public void initialize(System.Collections.Generic.List<Str> allItems) {
			myAllItems = allItems;
			
			myFirstVisibleItemIndex = 0;
			
			mySelectedItemIndex = -1;
			setupDropdownList();
			myText = Str.Empty;
			myDropdownText.setTextAsIs(myText.String);
		}
		
		public void initialize(UnorderedList<Str> allItems)
		{
			initialize(allItems.CopyTo(new List<Str>()));
		}
		
		public void initialize(System.Collections.Generic.List<string> allItems) {
			System.Collections.Generic.List<Str> strList = new System.Collections.Generic.List<Str>();
			for(int i = 0; i < allItems.Count; i++) {
				strList.Add(Str.create(allItems[i]));
			}
			initialize(strList);
		}

		public void initialize(string[] allItems) {
			System.Collections.Generic.List<Str> strList = new System.Collections.Generic.List<Str>();
			for(int i = 0; i < allItems.Length; i++) {
				strList.Add(Str.create(allItems[i]));
			}
			initialize(strList);
		}
		
		public void initialize(Str[] allItems) {
			initialize(new System.Collections.Generic.List<Str>(allItems));
		}
			
		public void setOnSelectItemDelegate(OnSelectItemDelegate selectItemDelegate)
		{
			mySelectItemDelegate = selectItemDelegate;
		}

		public delegate void OnSelectItemDelegate();


		public void showList(bool isVisible)
		{
			if (myDropdownBack1 != null) {
				if (isVisible) {
					// Active ony when object is showed deeply
					if (isActiveDeeply()) {
						myDropdownBack1.setActive(true);
						myDropdownBack1.registerHoverCollider(TransformUtils.GetOrAddComponent<BoxCollider>(myDropdownBack1));
						myDropdownBack1.registerForUpdates();
					}
					myFirstVisibleItemIndex = 0;
					setupDropdownList();
				}
				else {
					myDropdownBack1.setActive(false);
					myDropdownBack1.clearHoverCollider();
					myDropdownBack1.unRegisterForUpdates();
				}
			}
		}
		
		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);
			serializer.add("windowPath", myWindowPath.String);
			serializer.add("hideList", myIsHideList);
		}
		
		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			// Passes false so onCreated runs only once, after this class has read its own fields;
			// hideList defaults to true.
			base._unSerializeImpl(serializer, false);

			myWindowPath = serializer.getStr("windowPath");
			myIsHideList = serializer.getBool("hideList", true);
						
			if (callOnCreate) {
				onCreated();
			}
		}

		public void setOnSetupItemButtonDelegate(OnSetupItemButtonDelegate setupItemButtonDelegate)
		{
			mySetupItemButtonDelegate = setupItemButtonDelegate;
		}
		
		public delegate void OnSetupItemButtonDelegate(int index, NIButton button);

		private void setupDropdownList()
		{
			if (myAllItems == null) {
				return;
			}
			
			// Slot i shows item myFirstVisibleItemIndex + i. Example: offset 3 and selection 5
			// disable slot 2, so the current item cannot be chosen again.
			for (int i = 0; i < myDropdownListButtons.Count; i++)
			{
				// Disable button
				if (i == mySelectedItemIndex - myFirstVisibleItemIndex) {
					myDropdownListButtons[i].setEnabled(false);
				}
				else {
					myDropdownListButtons[i].setEnabled(true);
				}

				// Hide button
				if (myFirstVisibleItemIndex+i >= myAllItems.Count) {
					myDropdownListButtons[i].setActive(false);
				}
				else {
					myDropdownListButtons[i].setTextAsIs("DropdownListText"+i, getItem(i).String);
					myDropdownListButtons[i].setActive(true);
					
					if (mySetupItemButtonDelegate != null) {
						// The delegate receives the slot index, not the item index.
						mySetupItemButtonDelegate(i, myDropdownListButtons[i]);
					}
				}
			}
		}

		[SerializeField] private Str myWindowPath;
		private Str myText = Str.Empty;
		private UIWindowBaseObject myDropdownList;
		private TextObjectTMP myDropdownText;
		private NIScroll myDropdownScroll;
		private List<Str> myAllItems;

		protected List<NIButton> myDropdownListButtons = new List<NIButton>();
		private int mySelectedItemIndex = -1;
		private int myFirstVisibleItemIndex = 0;
		/// <summary>
		/// True makes the list collapse after a selection and on outside clicks; false keeps it
		/// open and only redraws.
		/// </summary>
		private bool myIsHideList = true;
		
		private NIButton myDropdownButtonUp;
		private NIButton myDropdownButtonDown;
		
		private NIButton myDropdownButton;
		private SpriteObject myDropdownBack1;
		
		private OnSelectItemDelegate mySelectItemDelegate = null;
		private OnSetupItemButtonDelegate mySetupItemButtonDelegate = null;
		
		private IListenerHolder myClickEventListener;
	}
	
}
