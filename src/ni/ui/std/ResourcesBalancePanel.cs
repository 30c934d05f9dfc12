/*
 * Toolbar for adjusting a level's starting resources. create builds a gray panel, then for each
 * variable returned by getVariables("resource") a disabled button showing name=value plus "-" and
 * "+" buttons that change both the level's start value and the live variable, followed by Save and
 * X buttons. Save writes the level serializer's output, with start values added under
 * "startConditions", to a text file under Assets/Resources/Common and destroys the panel; X only
 * destroys it. Callers can poll isDestroyed, because this object outlives its GameObject.
 */
using System;
using System.Collections.Generic;
using App.Collections;
using AppGlobals;
using EditorFactories;
using Events;
using ni.game.based;
using ni.serialization;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std {
public class ResourcesBalancePanel : PanelStd {
	/// <summary>
	/// Width of one layout slot; createButton multiplies its x argument by this to get the pixel
	/// offset.
	/// </summary>
	private const int FRAME_WIDTH  = 20;
	private const int FRAME_HEIGHT = 20;
	
	/// <summary>
	/// Set just before the GameObject is destroyed by either Save or X.
	/// </summary>
	private bool myDestroyed = false;
	
	public bool isDestroyed() {
		return myDestroyed;
	}
	
	public static ResourcesBalancePanel create() {
		ResourcesBalancePanel panel = new ResourcesBalancePanel();

		panel._init("ResourcesBalancePanel", new Color(0.2f, 0.2f, 0.2f, 1));
		panel.setRectTransform(new Vector2(300, 0), new Vector2(100, FRAME_HEIGHT));
		
		List<CalcVarBase> balans = Globals.MainLogic.getVariables(Str.create("resource"));

		for (Int32 i = 0; i < balans.Count; ++i) {
			CalcVarBase cvb = balans[i];
			// Each resource takes seven slots: with i = 2, x = 14, so its name label starts at 280
			// px and its "-" and "+" sit in slots 19 and 20.
			panel.createResourceControl(x: +(i * 7), cvb);
			
		}
				
		TextStd labelTxt;
		
		ButtonStd buttonSave = panel.createButton(x: 7*balans.Count, width: 60, buttonText: "Save", out labelTxt);
		buttonSave.onClick.AddListener(() => {
			LevelObject lo = LevelObject.getLevelObject();
			
			TextFileWriter writer = new TextFileWriter($"Assets/Resources/Common/{lo.getPath().String}.txt");

			JsonSerializer startConditions = lo.getSerializer().addObject("startConditions");
			lo.getStartValues().serialize(startConditions);
				
			writer.write(lo.getSerializer().serialize());
			
			panel.myDestroyed = true;
			BaseObject.destroy(panel.gameObject);
		});
		
		// The 60 px Save button fills three 20 px slots, so X starts three slots after it.
		ButtonStd buttonClose = panel.createButton(x: (7*balans.Count +3), width: 20, buttonText: "X", out labelTxt);
		buttonClose.onClick.AddListener(() => {
			panel.myDestroyed = true;
			BaseObject.destroy(panel.gameObject);
		});

		return panel;
	}
	
	private ButtonStd createButton(int x, int width, string buttonText, out TextStd text) {
		const Single gray = 0.5f;

		Color colorButton = new Color(gray, gray, gray, 1);
		ButtonStd button = UIHelper.createSimpleButton("button", colorButton);
		button.setAlignment(AlignmentStd.TopLeft);
		// The left edge is x * 20 px; for example x = 7 gives 140.
		button.setRectTransform(new Vector2(+(FRAME_WIDTH * x), 0), new Vector2(width, FRAME_HEIGHT));
		ColorBlock colorBlock = button.colors;
		colorBlock.colorMultiplier = 5;
		colorBlock.normalColor = colorButton;
		colorBlock.highlightedColor = UnityEngine.Color.green;
		button.colors = colorBlock;
		addChild(button);
		
		text = createText(buttonText);
		
		button.addChild(text);
		return button;
	}

	private TextStd createText(string txt) {
		TextStd text = UIHelper.createText("txt");
		text.setRectTransform(new Vector2(0, 0), new Vector2(0, 0));
		text.setAlignment(AlignmentStd.StretchStretch);
		text.color = UnityEngine.Color.black;
		text.font = FontSettings.LoadFont(Str.create("Arial"));
		text.fontSize = 16;
		text.alignment = TextAnchor.MiddleCenter;
		text.text = txt;
		return text;
	}

	/// <summary>
	/// Returns 0 when the level has no start value for this name, otherwise the stored value
	/// converted to int.
	/// </summary>
	private int getValue(LevelObject lo, CalcVarBase varBase) {
		int n = 0;
		object objResult = lo.getStartValue(varBase.getName());

		if (objResult != null) {
			n = TypeConvert.asInt(objResult);
		}
		
		return n;
	}

	private void createResourceControl(int x, CalcVarBase varBase) {
		LevelObject levelObject = LevelObject.getLevelObject();

		ButtonStd label = createButton(x, width: 100, varBase.getName().String + "=" + getValue(levelObject, varBase), out TextStd resText);
		// Disabling the Button component turns this into a display of the value that ignores
		// clicks.
		label.enabled = false;

		ButtonStd buttonDec = createButton(x: x + 5, width: 20, "-", out _);
		int step = GameSettings.ResourceBalanceAmountStep();
		
		buttonDec.onClick.AddListener(() => {
			int value = getValue(levelObject, varBase);
			// Only a positive stored value is lowered.
			if (value > 0) {
				levelObject.setStartValue(varBase.getName(), value - step);
				varBase.dec(step);
				resText.text = varBase.getName().String + "=" + levelObject.getStartValue(varBase.getName());
			}
		});
		
		ButtonStd buttonInc = createButton(x: x + 6, width: 20, "+", out _);
		buttonInc.onClick.AddListener(() => {
			int value = getValue(levelObject, varBase);
			levelObject.setStartValue(varBase.getName(), value + step);

			varBase.inc(step);
			resText.text = varBase.getName().String + "=" + levelObject.getStartValue(varBase.getName());
		});
	}
}}
