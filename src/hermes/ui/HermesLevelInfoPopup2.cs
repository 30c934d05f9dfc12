/*
 * Shows a hover popup above a game entity that lists what working on the entity costs, what it
 * yields and a description, and keeps the popup on screen. The event handlers set up in onCreated
 * decide when to show or hide it. showPopup stores the entity and hands PopupTiming a callback,
 * which starts a periodic refresh on the secondary ticker and makes the popup visible. Each
 * refresh runs updatePopupInfo: it clears the lines, has updateInformation rebuild labels and
 * lines from the entity's feature descriptor, sets the title and description, lays out and
 * repositions. Labels and lines are pooled by index in two parallel lists that only grow, and
 * myType picks between the required-resources view and the shortfall view.
 */
namespace hermes.ui
{
    using System;
    using System.Collections.Generic;
    using App.Data;
    using App.Math;
    using AppGlobals;
    using Events;
    using ni.camera;
    using ni.events;
    using ni.game.based;
    using ni.game.based.text;
    using ni.game.logic;
    using ni.game.logic.actions;
    using ni.game.logic.features;
    using ni.game.logic.workqueue;
    using ni.ui;
    using ni.utils;
    using ni.utils.calc;
    using ni.utils.math;
    using ni.utils.str;
    using UnityEngine;
    using ni.ui.controls;

    /// <summary>
    /// Popup container whose child tree is built once in createControls, near the end of onCreated.
    /// After that it only reuses and refills the pooled label and line controls.
    /// </summary>
    public class HermesLevelInfoPopup2 : NIContainer
    {
        /// <summary>
        /// Selects what updateInformation renders. The shortfall view shows only the missing
        /// amounts. The required view shows full costs colored against current stock, plus what the
        /// entity provides.
        /// </summary>
        public enum LevelInfoPopupType
        {
            RequiredResourcesAndWorkers,
            NotEnoughResourcesAndWorkers
        }

        /// <summary>
        /// Each of these four properties reads AppConfig on every access, so updates and
        /// positioning pick up current values. PopupTiming, however, receives the show and hide
        /// timeouts only once, in onCreated.
        /// </summary>
        protected int levelInfoPopupHideTimeout
        {
            get
            {
                return AppConfig.LevelInfoPopupHideTimeout();
            }
        }

        protected int levelInfoPopupShowTimeout
        {
            get
            {
                return AppConfig.LevelInfoPopupShowTimeout();
            }
        }

        protected int levelInfoPopupUpdateTime
        {
            get
            {
                return AppConfig.LevelInfoPopupUpdateTime();
            }
        }

        protected int levelInfoPopupOffsetY
        {
            get
            {
                return AppConfig.LevelInfoPopupOffsetY();
            }
        }

        /// <summary>
        /// Localization key passed to Globals.Platform.LocalizeKey in fillLineProductionInfo to get
        /// the word shown after production times.
        /// </summary>
        private static readonly Str str_timeWordLocale        = Str.create("%seconds%");
        /// <summary>
        /// Small icon names returned by getSmallIconName in place of the regular icons of
        /// features-menu entries.
        /// </summary>
        private static readonly Str str_weaponsmall1icon      = Str.create("weaponsmall1icon");
        private static readonly Str str_goldsmall1icon        = Str.create("goldsmall1icon");
        private static readonly Str str_food1icon             = Str.create("food1icon");
        /// <summary>
        /// Font style names for the title, green (affordable) and red (lacking) amounts,
        /// description text and labels.
        /// </summary>
        private static readonly Str str_TitleTextStyle        = Str.create("BrushtypeSemiboldBoldYellow31_OutlineDarkRed");
        private static readonly Str str_Green                 = Str.create("BrushtypeSemiboldNormalGreen32_OutlineDarkBrown");
        private static readonly Str str_Red                   = Str.create("BrushtypeSemiboldNormalRed32_OutlineRed");
        private static readonly Str str_DescriptionStyle      = Str.create("BrushtypeSemiboldBoldBrown27");
                
        private static readonly NITextAlignmentOptions descriptionTextAlignment = NITextAlignmentOptions.Center;
        private static readonly Str str_LabelStyle            = Str.create("BrushtypeSemiboldBoldDarkBlue27");
        
        /// <summary>
        /// myLines and myLabels are parallel pools: index i holds the label and the formatted line
        /// of row i. getLine and getLabel append to them on demand and nothing removes entries, so
        /// both only grow.
        /// </summary>
        private List<FormattedLine>   myLines                 = new List<FormattedLine  >();
        private List<NITextContainer> myLabels = new List<NITextContainer>();
	
        /// <summary>
        /// myContent stacks the title, the lines container and the description. myContentHolder
        /// centers myContent, and myLabelsContainer sits inside myLinesContainer as the left
        /// column.
        /// </summary>
        private NIContainer     myContent;
        private NIContainer     myLinesContainer;
        private NIContainer     myLabelsContainer;
        private NITextContainer myTitleHolder;
        private NITextContainer myDescriptorHolder;
        private NIContainer     myContentHolder;
        /// <summary>
        /// One-shot refresh job on the primary ticker, created by requeueUpdate. It is cancelled
        /// and nulled before being replaced or once it has run.
        /// </summary>
        private Job myFunctionJobTryUpdate;

        /// <summary>
        /// Fixed-size spacers around myContentHolder, plus a minimum-size box inside it, so the
        /// background never shrinks below a set area.
        /// </summary>
        private NIContainer topLeft;
        private NIContainer contentMinSize;
        private NIContainer rightBottom;
                        
        /// <summary>
        /// Entity the popup currently describes. It is set by showPopup and is compared against
        /// event entities through GetTail() to decide whether an event concerns this popup.
        /// </summary>
        protected Entity myLastEntity;
        protected TextObjectTMP myDescriptionTextObject;
        /// <summary>
        /// Description text rebuilt on every refresh. clearPopup empties it, and updateInformation
        /// fills it only for entities that have a queueForWork feature.
        /// </summary>
        protected string myDescription;
        protected Multiline myMultilineBack;
        /// <summary>
        /// Zero means no explicit position was given. getLastEntityPosition then falls back to the
        /// entity's mesh position, so an explicit position of exactly zero is treated the same as
        /// none.
        /// </summary>
        private UnityEngine.Vector3 myLastEntityPosition = Vector3.zero;
        /// <summary>
        /// Periodic refresh job on the secondary ticker, started when PopupTiming runs the show
        /// callback. It is cancelled by every showPopup and hidePopup call.
        /// </summary>
        private Job myUpdateInfoPopupJob;
        /// <summary>
        /// Gate checked by showPopup. It is written both by enablePopup and by the tutorial
        /// variable listener, and whichever writes last wins.
        /// </summary>
        private bool myIsShowEnabled;
        /// <summary>
        /// Gate for the entity-related event handlers. It is true after a level loads while the
        /// game is not paused, and false after the level unloads.
        /// </summary>
        private bool myListenEvents;
        public LevelInfoPopupType myType;
        private PopupTiming myPopupTiming;
        
        public HermesLevelInfoPopup2 ()
        {
        }
	
        /// <summary>
        /// Full refresh. It empties existing lines, rebuilds content, updates the title and
        /// description, lays out, then positions the popup above or below the entity and clamps it
        /// to the camera view. It does nothing when clearPopup reports that there is no entity.
        /// </summary>
        private void updatePopupInfo()
        {
            if (clearPopup())
            {
                return;
            }

            // Lines are emptied here, but labels past the rows used are blanked at the end of
            // updateInformation. Together, both pools end up matching the rows that were written.
            for (int i = 0; i < myLines.Count; i++)
            {
                FormattedLine line = myLines[i];
                line.clear();
            }

            updateInformation();
            // The title is the entity's localized name, and it is set after updateInformation so
            // it follows the current entity.
            myTitleHolder.Text.setText( EntityUtils.getLocalizedName( myLastEntity ), string.Empty );
            myTitleHolder.applyAlignment();
            // Guards against updateInformation leaving a null description, so setText always
            // receives a string.
            if (string.IsNullOrEmpty(myDescription))
                myDescription = string.Empty;

            myDescriptorHolder.Text.setText(myDescription, string.Empty);
            myDescriptorHolder.applyAlignment();
            // Layout must run before positioning, because getControlHeight and the alignment
            // holder's width below depend on the freshly laid-out content.
            layout();
            UnityEngine.Vector3 lastEntityPosition = getLastEntityPosition();
            // Only entities with a MeshAnimation get repositioned; otherwise the popup keeps its
            // previous position.
            MeshAnimation meshAnimation = myLastEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (meshAnimation != null)
            {
                float vComp_extents = meshAnimation.Animator.recalculateBounds().extents.y;

                float entityAndLevelInfoPopupSpace;
                // If less than 0.4 of free space remains between the entity's top and the camera's
                // maximum Y, the popup goes below the entity, otherwise above it. Example: entity
                // y 2.0, extents 1.0 and max Y 3.2 leave 0.2, so y becomes 2.0 - 1.0 - offset.
                // With max Y 5 the result is 2.0 + height + 1.0 + offset.
                if (CameraUtils.getMaxY() - (lastEntityPosition.y + vComp_extents) < 0.4f)
                {
                    entityAndLevelInfoPopupSpace = lastEntityPosition.y - vComp_extents - (float)levelInfoPopupOffsetY;
                }
                else
                {
                    entityAndLevelInfoPopupSpace = lastEntityPosition.y + getControlHeight() + vComp_extents + (float)levelInfoPopupOffsetY;
                }

                // X starts at the entity's x minus half the alignment holder's width and is then
                // clamped to the view. Y is capped at the camera's top edge. Z is kept unchanged.
                transform.position = new Vector3(clampX(lastEntityPosition.x - getAlignmentHolder().getWidthCalcVar().asFloat() / 2.0f), clampY(entityAndLevelInfoPopupSpace), transform.position.z);

                // Copies the new local position into TransformDataComponent after the transform
                // has been moved.
                TransformDataComponent.SetPosition(transform.localPosition);
            }
        }

        /// <summary>
        /// Default name of entities that never trigger the popup on hover.
        /// </summary>
        private static readonly Str strSpot = Str.create("spot");

        /// <summary>
        /// Writes rows into the pooled labels and lines, starting at row 0, with usingLineIndex
        /// counting rows as they are filled. Each section takes the next row only if it has
        /// content. Afterwards, every label from usingLineIndex onward is blanked so rows left over
        /// from earlier refreshes disappear.
        /// </summary>
        private void updateInformation()
        {
            int usingLineIndex = 0;
            // Without a FeatureCallbackRegistry no row is written and every label is blanked.
            FeatureCallbackRegistry featureRegistry = myLastEntity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);

            if (featureRegistry != null)
            {
                GameObjectDescriptor gameObjectDescriptor = featureRegistry.descriptor;
                QueueForWorkFeature queueForWorkFeature = gameObjectDescriptor.getFeature( SystemStrings.str_queueForWork ) as QueueForWorkFeature;
                FeatureBase returnedToBaseFeature = gameObjectDescriptor.getFeature( SystemStrings.str_returnedToBase );

                // If the descriptor lacks its own returnedToBase feature, the one reachable
                // through queueForWork is used for the provides row below.
                if (returnedToBaseFeature == null && queueForWorkFeature != null)
                {
                    returnedToBaseFeature = queueForWorkFeature.getReturnedToBaseFeature();
                }
                
                if (queueForWorkFeature != null)
                {
                    List<CalcVarBase> cost = queueForWorkFeature.getCost();
                    QueueForWorkAction queueForWorkAction = queueForWorkFeature.getActionByType(SystemStrings.str_queueForWork) as QueueForWorkAction;
                    // Shortfall view: one row listing only what is missing. Example: cost 50 gold
                    // with 30 in stock shows the gold icon and a red 20. Resources already covered
                    // are left out.
                    if (myType == LevelInfoPopupType.NotEnoughResourcesAndWorkers)
                    {
                        NITextContainer label = getLabel(usingLineIndex);
                        label.Text.setText("%RESOURCES_NOT_ENOUGHT%", string.Empty);
                        label.applyAlignment();
                        FormattedLine line = getLine(usingLineIndex);

                        // Each cost entry is compared with the global variable of the same name in
                        // Globals.MainLogic, not with any per-entity value.
                        for (int i = 0; i < cost.Count; i++)
                        {
                            CalcVarBase calcVarBase = cost[i];
                            Str varName = calcVarBase.getName();
                            float costVarValue = TypeConvert.asFloat(calcVarBase.getValue());
                            float entityContextVarValue = TypeConvert.asFloat(Globals.MainLogic.getVariable(varName).getValue());

                            if (entityContextVarValue < costVarValue)
                            {
                                line.addIcon(calcVarBase);
                                line.addText((costVarValue - entityContextVarValue).ToString(), str_Red);
                            }
                        }

                        // Despite its name, currentWorkers holds the missing worker count.
                        // Example: 3 required and 1 available for the actor role gives 2, shown in
                        // red with the role's icon. Without a queueForWork action it is 0 and
                        // nothing is added.
                        int requiredWorkers = queueForWorkFeature.getWorkersAmount();
                        Str role = queueForWorkAction != null ? queueForWorkAction.myActor : null;
                        int currentWorkers = queueForWorkAction != null ? requiredWorkers - UnitWorkQueue.getTotalWorkersCount(role) : 0;

                        if (currentWorkers > 0)
                        {
                            line.addIcon(LogicHelper.getIconName(role));
                            line.addText(currentWorkers.ToString(), str_Red);
                        }

                        // The row is counted even when no resource or worker was short, so its
                        // label still appears with an empty line.
                        ++usingLineIndex;
                    }
                    else if (myType == LevelInfoPopupType.RequiredResourcesAndWorkers)
                    {
                        
                        // Required view: the row is added only if there is a cost or an actor
                        // role. Each cost is shown in full, in green when global stock covers it
                        // and in red otherwise.
                        if (cost.Count > 0 || (queueForWorkAction != null && !Str.isNullOrEmpty(queueForWorkAction.myActor)))
                        {
                            NITextContainer label = getLabel(usingLineIndex);
                            label.Text.setText("%RESOURCES_REQUIRED%", string.Empty);
                            label.applyAlignment();
                            FormattedLine line = getLine(usingLineIndex);
                    
                            for (int i = 0; i < cost.Count; i++)
                            {
                                CalcVarBase calcVarBase = cost[i];
                                line.addIcon(calcVarBase);
                                float costVarValue = TypeConvert.asFloat(calcVarBase.getValue());
                                float entityContextVarValue = TypeConvert.asFloat(Globals.MainLogic.getVariable(calcVarBase.getName()).getValue());
                        
                                if (entityContextVarValue < costVarValue)
                                {
                                    line.addText(costVarValue.ToString(), str_Red);
                                }
                                else
                                {
                                    line.addText(costVarValue.ToString(), str_Green);
                                }
                            }
                    
                            // The worker icon and count are added whenever the action exists, even
                            // if its actor is empty. The count is red when fewer workers of that
                            // role exist than are required.
                            if (queueForWorkAction != null)
                            {
                                int requiredWorkers = queueForWorkFeature.getWorkersAmount();
                                Str role = queueForWorkAction.myActor;
                                line.addIcon(LogicHelper.getIconName(role));
                    
                                if (UnitWorkQueue.getTotalWorkersCount(role) < requiredWorkers)
                                {
                                    line.addText(requiredWorkers.ToString(), str_Red);
                                }
                                else
                                {
                                    line.addText(requiredWorkers.ToString(), str_Green);
                                }
                            }
                    
                            ++usingLineIndex;
                        }
                    }

                    // A descriptionText value on the entity's WorkBlackboard overrides the
                    // queueForWork feature's description.
                    WorkBlackboard blackboard = myLastEntity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                    if (blackboard != null && blackboard.values.GetValue(SystemStrings.str_descriptionText) != null)
                    {
                        myDescription = ((Str) blackboard.values.GetValue(SystemStrings.str_descriptionText)).String;
                    }
                    else
                    {
                        myDescription = queueForWorkFeature.getDescription();
                    }
                }

                // The remaining sections appear only in the required view, in this order:
                // returned-to-base gains, production info, what the entity turns into, and
                // faith-in-gods gains.
                if ( myType == LevelInfoPopupType.RequiredResourcesAndWorkers )
                {
                    if (returnedToBaseFeature != null)
                    {
                        ActionBase actionByType = returnedToBaseFeature.getActionByType(SystemStrings.str_changeVariables);
                        if (actionByType != null)
                        {
                            // The cast assumes any changeVariables action on this feature is a
                            // ChangeVariablesAction. Each variable is shown as an icon with its
                            // value in green.
                            List<CalcVarBase> myVariables = ((ChangeVariablesAction)actionByType).myVariables;

                            if (myVariables.Count > 0)
                            {
                                NITextContainer label = getLabel(usingLineIndex);
                                label.Text.setText("%RESOURCES_PROVIDES%", string.Empty);
                                label.applyAlignment();
                                FormattedLine line = getLine(usingLineIndex);

                                for (int i = 0; i < myVariables.Count; i++)
                                {
                                    CalcVarBase calcVarBase = myVariables[i];
                                    line.addIcon(calcVarBase);
                                    float value = TypeConvert.asFloat(calcVarBase.getValue());
                                    line.addText(value.ToString(), str_Green);
                                }

                                ++usingLineIndex;
                            }
                        }
                    }

                    // The production row is considered only when the descriptor has an
                    // itemProduction or an autoproduction feature. The row counter advances only
                    // if fillLineProductionInfo actually wrote the row.
                    if (gameObjectDescriptor.getFeature( SystemStrings.str_itemProduction ) != null ||
                        gameObjectDescriptor.getFeature( SystemStrings.str_autoproduction ) != null)
                    {
                        if (fillLineProductionInfo(usingLineIndex, gameObjectDescriptor, "%RESOURCES_PROVIDES%"))
                        {
                            ++usingLineIndex;
                        }
                    }

                    if (queueForWorkFeature != null)
                    {
                        // If working on the entity first switches its mesh animator to a sequence,
                        // the descriptor registered under the alias name#sequence is looked up.
                        // Its production info is then shown under the will-provide label.
                        ChangeMeshAnimator changeMeshAnimator = queueForWorkFeature.getActionBeforeWorkTargetByType(SystemStrings.str_changeMeshAnimator) as ChangeMeshAnimator;
                        if (changeMeshAnimator != null)
                        {
                            string aliasString = gameObjectDescriptor.getName().String + "#" + changeMeshAnimator.getSequence();
                            GameObjectDescriptor objectToAppearDescriptor = Globals.Descriptors.getGameObjectDescriptor(Str.create(aliasString));
                    
                            if (objectToAppearDescriptor != null && fillLineProductionInfo(usingLineIndex, objectToAppearDescriptor, "%WILL_PROVIDE%"))
                            {
                                usingLineIndex++;
                            }
                        }
                    }

                    // Searches the workCompleted changeVariables actions for the first one that
                    // changes faithInGods. Only that action's variables are shown, all in green.
                    // The found flag stops both loops, so at most one such row is added.
                    FeatureBase workCompletedFeature = gameObjectDescriptor.getFeature(SystemStrings.str_workCompleted);
                    if (workCompletedFeature != null)
                    {
                        List<ActionBase> changeVariablesActions = workCompletedFeature.getActionsByType(SystemStrings.str_changeVariables);
                        bool found = false;
                        for (int i = 0; i < changeVariablesActions.Count; i++)
                        {
                            List<CalcVarBase> myVariables = ((ChangeVariablesAction) changeVariablesActions[i]).myVariables;
                            for (int k = 0; k < myVariables.Count; k++)
                            {
                                if (myVariables[k].getName() == HermesStrings.str_faithInGods)
                                {
                                    NITextContainer label = getLabel( usingLineIndex );
                                    label.Text.setText( "%RESOURCES_PROVIDES%", string.Empty );
                                    label.applyAlignment();
                                    FormattedLine line = getLine( usingLineIndex );

                                    for (int j = 0; j < myVariables.Count; j++)
                                    {
                                        CalcVarBase calcVarBase = myVariables[j];
                                        line.addIcon( calcVarBase );
                                        float value = TypeConvert.asFloat( calcVarBase.getValue() );
                                        line.addText( value.ToString(), str_Green );
                                    }
                                    
                                    ++usingLineIndex;

                                    found = true;
                                    break;
                                }
                            }

                            if (found)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // Blanks labels left over from rows a previous refresh filled but this one did not.
            for (int l = usingLineIndex; l < myLabels.Count; l++)
            {
                NITextContainer label = myLabels[l];
                label.Text.setText(string.Empty, string.Empty);
                label.applyAlignment();
            }


        }
        
        /// <summary>
        /// Fills row lineIndex with what the descriptor produces and returns whether it wrote
        /// anything. Features-menu entries take priority: if any remain after dropping names
        /// containing upgrade or demolish, their small icons are listed. Otherwise it shows auto or
        /// item production amounts with their times, and returns false when both times are zero.
        /// </summary>
        protected bool fillLineProductionInfo(int lineIndex, GameObjectDescriptor gameObjectDescriptor, string lineLabelText)
        {
            FeaturesMenuFeature featuresMenuFeature = (FeaturesMenuFeature)gameObjectDescriptor.getFeature( SystemStrings.str_featuresMenu );

            if (featuresMenuFeature != null)
            {
                List<FeatureBase> validFeatures = featuresMenuFeature.getValidFeatures();
                // Iterates backwards so RemoveAt does not shift entries that have not been checked
                // yet.
                for (int index = validFeatures.Count - 1; index >= 0; index--)
                {
                    string presentationName = validFeatures[index].getPresentationName();
                    if ( presentationName.Contains( "upgrade" ) || presentationName.Contains( "demolish" ) )
                    {
                        validFeatures.RemoveAt( index );
                    }
                }

                if (validFeatures.Count > 0)
                {
                    NITextContainer label = getLabel(lineIndex);
                    label.Text.setText(lineLabelText, string.Empty);
                    label.applyAlignment();

                    FormattedLine line = getLine(lineIndex);
                    for (int index = 0; index < validFeatures.Count; index++)
                    {
                        line.addIcon(getSmallIconName(validFeatures[index].getIconName()));
                    }

                    return true;
                }
            }

            // Each helper appends resources to its own list and reports a time in seconds, or 0
            // when it found nothing usable.
            List<CalcVarBase> autoProdResources;
            List<CalcVarBase> itemProdResources;
            float autoProductionTime, itemProductionTime;
            autoProdResources = new List<CalcVarBase>();
            tryAddAutoProductionValue(gameObjectDescriptor, autoProdResources, out autoProductionTime);

            itemProdResources = new List<CalcVarBase>();
            tryAddItemProductionValue(gameObjectDescriptor, itemProdResources, out itemProductionTime);

            if ( !NIMathUtils.notZero(itemProductionTime) && !NIMathUtils.notZero(autoProductionTime) )
            {
                return false;
            }


            NITextContainer label2 = getLabel(lineIndex);
            label2.Text.setText(lineLabelText, string.Empty);
            label2.applyAlignment();

            CalcVarBase calcVarBase;
            // The icon comes from the auto-production resource when that time is positive,
            // otherwise from the item-production one.
            if (autoProductionTime > 0)
            {
                calcVarBase = autoProdResources[0];
            }
            else
            {
                calcVarBase = itemProdResources[0];
            }
            

            FormattedLine line2 = getLine(lineIndex);
            line2.addIcon(calcVarBase);

            string timeWordLocalized = Globals.Platform.LocalizeKey(str_timeWordLocale);

            string containerText;
            // Example: an auto value of 5 every 30 seconds plus an item value of 2 every 12
            // seconds renders as "5 (30 word) + 2 (12 word)", where word is the localized time
            // word. With only one of them positive, just that part is shown.
            if (autoProductionTime > 0 && itemProductionTime > 0)
            {
                 containerText = autoProdResources[0].getValue().ToString() + " (" +  autoProductionTime + " " + timeWordLocalized + ")"+ " + " + itemProdResources[0].getValue().ToString() + " (" + itemProductionTime + " " + timeWordLocalized + ")";
            }
            else if(autoProductionTime > 0)
            {
                containerText =  autoProdResources[0].getValue().ToString() + " (" + autoProductionTime + " " + timeWordLocalized + ")";
            }
            else
            {
                //itemProductionTime > 0
                containerText = itemProdResources[0].getValue().ToString() + " (" + itemProductionTime + " " + timeWordLocalized + ")";
            }

            line2.addText(containerText, str_DescriptionStyle);
            return true;
        }
        /// <summary>
        /// Swaps three known icon names for their small variants. Any other name is returned
        /// unchanged.
        /// </summary>
        private static Str getSmallIconName(Str iconName)
        {
            switch (iconName.String)
            {
                case "weapon1":
                    return str_weaponsmall1icon;
                case "gold1":
                    return str_goldsmall1icon;
                case "food2":
                    return str_food1icon;
                default:
                    return iconName;
            }
        }

        /// <summary>
        /// Builds the whole control tree once. A nine-slice background is sized to the popup; two
        /// corner spacers surround the content holder, which centers the content. The content
        /// stacks title, lines and description, and the labels column is placed inside the lines
        /// container.
        /// </summary>
        private void createControls()
        {
            drawGizmos(Color.magenta);
            this.myMultilineBack = BaseObject.createObject<Multiline>();
            this.myMultilineBack.name = "myMultilineBack";
            this.myMultilineBack.size_x = 3;
            this.myMultilineBack.size_y = 3;
            this.myMultilineBack.myWidths = new float[]
            {
                0.0f,
                0.69f,
                0.0f,
                0.69f
            };
            this.myMultilineBack.myHeights = new float[]
            {
                0.0f,
                0.6f,
                0.0f,
                0.6f
            };
            this.myMultilineBack.myUVXOriginal = new float[]
            {
                0.0f,
                0.5f,
                0.5f,
                1f
            };
            this.myMultilineBack.myUVYOriginal = new float[]
            {
                0.0f,
                3f / 7f,
                0.571428561f,
                1f
            };
            // The background is a textured Multiline from the messagebarbg2 frame. It is added
            // first, so it is created before the content controls.
            this.myMultilineBack.setTextureFromFrame(Str.create("messagebarbg2"), Str.create("idle0"), 0);
            this.myMultilineBack.applyModifications();
            addChild( this.myMultilineBack, Vector3.zero, true );


            topLeft = BaseObject.createObject<NIContainer>();
            topLeft.name = "topLeft";
            topLeft.setControlWidth( 0.32f );
            topLeft.setControlHeight( 0.28f );
            topLeft.drawGizmos( Color.black );
            addChild( topLeft, new Vector3() );

            myContentHolder = BaseObject.createObject<NIContainer>();
            myContentHolder.name = "myContentHolder";
            myContentHolder.drawGizmos( Color.black );
            // Keeps myContent centered inside its holder whenever the holder lays out.
            // contentMinSize is also a child, which sets the holder's minimum extent.
            myContentHolder.addLayoutDelegate( delegate ()
                                               {
                                                   Anchor.AlignCenter( myContent.getAlignmentHolder (), myContentHolder.getAlignmentHolder (), false, 0f, 0f, Anchor.CENTER );
                                               } );
            
            addChild( myContentHolder );
            
            rightBottom = BaseObject.createObject<NIContainer>();
            rightBottom.name = "rightBottom";
            rightBottom.setControlWidth( 0.32f );
            rightBottom.setControlHeight( 0.28f );
            rightBottom.drawGizmos( Color.black );
            addChild( rightBottom, new Vector3() );


            contentMinSize = BaseObject.createObject<NIContainer>();
            contentMinSize.name = "contentMinSize";
            contentMinSize.setControlWidth( 1.44f );
            contentMinSize.setControlHeight( 0.72f );
            contentMinSize.drawGizmos( Color.cyan );
            myContentHolder.addChild( contentMinSize, new Vector3() );

            myContent = BaseObject.createObject<NIContainer>();
            myContent.name = "myContent";
            myContent.drawGizmos( Color.yellow );
            // Stacks top to bottom: the title at the top of the content, the lines container under
            // the title, and the description under the lines.
            myContent.addLayoutDelegate( delegate ()
                                         {
                                             Anchor.AlignCenterTop( myTitleHolder.getAlignmentHolder(), myContent.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP );
                                             Anchor.AlignCenterBottom( myLinesContainer.getAlignmentHolder(), myTitleHolder.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP );
                                             Anchor.AlignCenterBottom( myDescriptorHolder.getAlignmentHolder(), myLinesContainer.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP );
                                         } );

            myContentHolder.addChild( myContent );
            
            myTitleHolder = BaseObject.createObject<NITextContainer>();
            myTitleHolder.name = "myTitleHolder";
            // Text containers share a HeightStep of 0.36 and are sized with initSize after style
            // and empty text are set.
            myTitleHolder.HeightStep = 0.36f;
            myTitleHolder.drawGizmos( Color.magenta );
            TextObjectTMP textObjectTMP = myTitleHolder.Text;
            textObjectTMP.setFontStyle( str_TitleTextStyle );
            textObjectTMP.setTextAsIs( string.Empty );
            textObjectTMP.drawGizmos( Color.red );
            myTitleHolder.initSize();
            myDescriptorHolder = BaseObject.createObject<NITextContainer>();
            myDescriptorHolder.name = "myDescriptorHolder";
            myDescriptorHolder.HeightStep = 0.36f;
            TextObjectTMP textObjectTMP2 = myDescriptorHolder.Text;
            textObjectTMP2.setAlignment( descriptionTextAlignment );
            textObjectTMP2.setFontStyle( str_DescriptionStyle );
            textObjectTMP2.setTextAsIs( string.Empty );
            textObjectTMP2.drawGizmos( Color.green );
            myDescriptorHolder.initSize();
            myContent.addChild( myTitleHolder );
            myContent.addChild(myDescriptorHolder);
            
            myLinesContainer = BaseObject.createObject<NIContainer>();
            myLinesContainer.name = "myLinesContainer";
            myLinesContainer.drawGizmos( Color.blue );

            myLabelsContainer = BaseObject.createObject<NIContainer>();
            myLabelsContainer.name = "myLabelsContainer";
            myLabelsContainer.drawGizmos( Color.black );
            // Stacks labels vertically: the first at the container's top-left, each next one
            // anchored under the previous one. Because the delegate reads myLabels when it runs,
            // labels added later by getLabel are included automatically.
            myLabelsContainer.addLayoutDelegate(
                delegate()
                {
                    for (int index = 0; index < myLabels.Count; index++)
                    {
                        if (index > 0)
                        {
                            Anchor.AlignBottomRight( myLabels[index].getAlignmentHolder (), myLabels[index - 1].getAlignmentHolder (), false, 0f, 0f, Anchor.TOP_RIGHT );
                        }
                        else
                        {
                            Anchor.AlignTopLeft( myLabels[index].getAlignmentHolder (), myLabelsContainer.getAlignmentHolder (), false, 0f, 0f, Anchor.TOP_LEFT );
                        }    
                    }
                } );
            
            // Stacks lines the same way. The first line is anchored to the labels container and
            // each next one under the previous line, so row i of lines lines up with row i of
            // labels.
            myLinesContainer.addLayoutDelegate(
                delegate()
                {
                    for (int index = 0; index < myLines.Count; index++)
                    {
                        if (index > 0)
                        {
                            Anchor.AlignBottomLeft( myLines[index].getAlignmentHolder (), myLines[index - 1].getAlignmentHolder (), false, 0f, 0f, Anchor.TOP_LEFT );
                        }
                        else
                        {
                            Anchor.AlignTopRight( myLines[index].getAlignmentHolder (), myLabelsContainer.getAlignmentHolder (), false, 0f, 0f, Anchor.TOP_LEFT );
                        }
                    }
                } );

            myLinesContainer.addChild( myLabelsContainer );
            myContent.addChild( myLinesContainer );

            // Chains the top-left spacer, the content holder and the bottom-right spacer
            // diagonally from the popup's top-left corner, which gives the content a margin on
            // every side.
            addLayoutDelegate( delegate ()
                               {
                                   Anchor.AlignTopLeft( topLeft.getAlignmentHolder(), getAlignmentHolder(), false, 0f, 0f, Anchor.TOP_LEFT );
                                   Anchor.AlignBottomRight( myContentHolder.getAlignmentHolder(), topLeft.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP_LEFT );
                                   Anchor.AlignBottomRight( rightBottom.getAlignmentHolder(), myContentHolder.getAlignmentHolder(), false, 0f, 0f, Anchor.TOP_LEFT );
                               } );
            // Registered as a tail layout delegate, separate from the delegate above, so that it
            // sizes the background to the popup's whole alignment area.
            addTailLayoutDelegate( delegate()
                               {
                                   Anchor.sameSizeAs( myMultilineBack.getAlignmentHolder(), getAlignmentHolder(), false );
                               } );
            
            
        }
        
        /// <summary>
        /// Returns the pooled line at index, or creates, registers and appends a new one. Callers
        /// ask for indexes at most one past the end, so the new line lands exactly at index.
        /// </summary>
        private FormattedLine getLine(int index)
        {
            if (index < myLines.Count)
            {
                return myLines[index];
            }

            FormattedLine formattedLine = BaseObject.createObject<FormattedLine>();
            formattedLine.name = "line" + (myLines.Count);
            formattedLine.drawGizmos(Color.green);
            // Calc vars are bound to the lines container and the line is added as its child, so
            // the container's layout delegate positions it.
            formattedLine.setCalcVars(myLinesContainer);
            myLinesContainer.addChild(formattedLine);
            myLines.Add(formattedLine);
            return formattedLine;
        }

        /// <summary>
        /// Same lazy pooling as getLine, for the row labels, which use the label style and start
        /// with empty text.
        /// </summary>
        private NITextContainer getLabel(int index)
        {
            if (index < myLabels.Count)
            {
                return myLabels[index];
            }

            NITextContainer niTextContainer = BaseObject.createObject<NITextContainer>();
            niTextContainer.name = "label" + (myLabels.Count);
            niTextContainer.drawGizmos(Color.green);
            niTextContainer.HeightStep = 0.36f;
            niTextContainer.setCalcVars(myLabelsContainer);

            TextObjectTMP textObjectTMP = niTextContainer.Text;
            textObjectTMP.setFontStyle(str_LabelStyle);
            textObjectTMP.setTextAsIs(string.Empty);
            
            niTextContainer.initSize();
            niTextContainer.applyAlignment();

            
            myLabelsContainer.addChild(niTextContainer);
            myLabels.Add(niTextContainer);
            return niTextContainer;
        }

        /// <summary>
        /// Registers the event handlers that drive showing and hiding, watches the tutorial flag,
        /// and sets up PopupTiming. Controls are built last, so handlers that reach updatePopupInfo
        /// depend on createControls having run.
        /// </summary>
        protected override void onCreated()
        {
            // On level load, showing and event handling are enabled only when not paused, and any
            // popup left from before is cleaned up.
            listenEvents<LevelLoadedEvent>(delegate(LevelLoadedEvent evt)
            {
                enablePopup(!Globals.IsPaused());
                cleanUp();
                myListenEvents = !Globals.IsPaused();
            }, false);

            listenEvents<LevelUnLoadedEvent>(delegate(LevelUnLoadedEvent evt)
            {
                cleanUp();
                myListenEvents = false;
            }, false);

            // Hovering shows the popup in the required view. Entities are skipped if they lack a
            // NameBinding, use the spot default name, are already marked in the work queue, or are
            // under construction.
            listenEvents<EntityHoverEnterEvent>(delegate(EntityHoverEnterEvent evt)
            {
                if (myListenEvents && evt.entity != null)
                {
                    NameBinding component = evt.entity.GetComponentById<NameBinding>(NameBinding.TypeId);
                    bool showLevelInfoPopup = component != null && component.DefaultName != strSpot;
                    showLevelInfoPopup &= !UnitWorkQueue.isEntityMarked( evt.entity );
                    showLevelInfoPopup &= !EntityUtils.isUnderConstruction( evt.entity );

                    if (showLevelInfoPopup)
                    {
                        myType = LevelInfoPopupType.RequiredResourcesAndWorkers;
                        showPopup(evt.entity);
                    }
                }
            }, false);

            // Check marks, unbinding, linking and show/hide changes on the current entity force an
            // immediate hide. A hover leave requests a non-forced hide instead.
            listenEvents<CheckMarkEvent>(delegate(CheckMarkEvent evt)
            {
                if (myListenEvents && myLastEntity == evt.targetEntity.GetTail())
                {
                    hidePopup(true);
                }
            }, false);

            listenEvents<EntityHoverLeaveEvent>(delegate(EntityHoverLeaveEvent evt)
            {
                if (myListenEvents && evt.entity != null && myLastEntity == evt.entity.GetTail())
                {
                    hidePopup(false);
                }
            }, false);

            listenEvents<EntityUnbindActionEvent>(delegate(EntityUnbindActionEvent evt)
            {
                if (myListenEvents && myLastEntity == evt.myEntity.GetTail())
                {
                    hidePopup(true);
                }
            }, false);

            listenEvents<EntityLinkedEvent>(delegate(EntityLinkedEvent evt)
            {
                if (myListenEvents && myLastEntity == evt.myEntity.GetTail())
                {
                    hidePopup(true);
                }
            }, false);

            listenEvents<EntityShowHideEvent>(delegate(EntityShowHideEvent evt)
            {
                if (myListenEvents && myLastEntity == evt.myEntity.GetTail())
                {
                    hidePopup(true);
                }
            }, false);

            // Pausing disables showing and forces a hide. Unpausing only re-enables showing.
            listenEvents<Events.PauseChangedEvent>(delegate(Events.PauseChangedEvent evt)
            {
                enablePopup(!evt.Paused);
                if (evt.Paused)
                {
                    hidePopup(true);
                }
            }, false);

            // Clicking an unmarked entity recomputes the view when it is the current one, then
            // schedules a single refresh. The refresh is scheduled even when myListenEvents is
            // off. Clicking a marked entity requests a non-forced hide.
            listenEvents<EntityClickEvent>(delegate(EntityClickEvent evt)
            {
                if (!UnitWorkQueue.isEntityMarked(evt.myEntity))
                {
                    if (myListenEvents && myLastEntity == evt.myEntity.GetTail())
                    {
                        setPopupType();
                    }

                    requeueUpdate();

                }
                else
                {
                    hidePopup(false);
                }
            }, false);

            // Showing is allowed only while IsTutorialActive is 0 or below. The listener id is
            // kept so the destroy handler can remove it.
            CalcVarBase tutorialVar = Globals.MainLogic.getVariable(SystemStrings.str_IsTutorialActive);
            ulong tutorialVarListenerId = tutorialVar.addValueListener(delegate(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
                {
                    myIsShowEnabled = TypeConvert.asFloat(newValue) <= 0;
                });

            addDestroyHandler(new HookHandler(delegate
            {
                tutorialVar.removeValueListener(tutorialVarListenerId);
                cleanUp();
            }));
            
            // PopupTiming is created before base.onCreated and createControls, and before any
            // event it serves can arrive through the handlers above.
            myPopupTiming = new PopupTiming(this, levelInfoPopupShowTimeout, levelInfoPopupHideTimeout);
            base.onCreated();
            setCalcVars();
            createControls();
        }

        /// <summary>
        /// Replaces any pending one-shot refresh with a new job on the primary ticker. When the
        /// popup is active and PopupTiming is not locking updates, the job refreshes the popup and
        /// then cancels itself. While locked, it returns before reaching the cancel, leaving the
        /// job in place.
        /// </summary>
        public void requeueUpdate()
        {
            
            if (myFunctionJobTryUpdate != null)
            {
                Globals.PrimaryTicker.CancelJob(myFunctionJobTryUpdate);
                myFunctionJobTryUpdate = null;
            }

            myFunctionJobTryUpdate = Globals.PrimaryTicker.CreateJob(100, delegate()
            {


                if (isActive())
                {
                    if (myPopupTiming.LockUpdates)
                    {
                        return;
                    }
                    
                    updatePopupInfo();
                }

                


                Globals.PrimaryTicker.CancelJob(myFunctionJobTryUpdate);
                myFunctionJobTryUpdate = null;

            }, "123", true, 0);
            
            
        }
        
        /// <summary>
        /// Reads autoproduction time in milliseconds and converts it to seconds, for example 30000
        /// to 30. It appends the feature's changeVariables values. The time stays non-zero only
        /// when a ChangeVariablesAction exists; otherwise both the time and the result fall back to
        /// 0 and false.
        /// </summary>
        private static bool tryAddAutoProductionValue( GameObjectDescriptor gameObjectDescriptor, List<CalcVarBase> resourcesList, out float productionTime )
        {
            FeatureBase autoProd = gameObjectDescriptor.getFeature( SystemStrings.str_autoproduction );
            if ( autoProd != null )
            {
                productionTime = autoProd.getTime() / 1000f;

                ActionBase actionByType = autoProd.getActionByType( SystemStrings.str_changeVariables );
                ChangeVariablesAction changeVariables = actionByType as ChangeVariablesAction;
                if ( changeVariables != null )
                {
                    resourcesList.AddRange( changeVariables.myVariables );
                    return true;
                }
            }
            productionTime = 0;
            return false;
        }

        /// <summary>
        /// For item production, the first createObject action spawning an item or food is followed.
        /// Its spawned object's descriptor is looked up and that object's returnedToBase variables
        /// are appended. The loop stops after the first matching action, whether or not it yielded
        /// resources.
        /// </summary>
        private static bool tryAddItemProductionValue( GameObjectDescriptor gameObjectDescriptor, List<CalcVarBase> resourcesList, out float productionTime )
        {
            FeatureBase itemProduction = gameObjectDescriptor.getFeature( SystemStrings.str_itemProduction );
            if ( itemProduction != null )
            {
                productionTime = itemProduction.getTime() / 1000f;

                List<ActionBase> actionsByType = itemProduction.getActionsByType( SystemStrings.str_createObject );
                for ( int i = 0; i < actionsByType.Count; i++ )
                {
                    CreateObjectAction createObjectAction = (CreateObjectAction) actionsByType[i];
                    if ( createObjectAction.getDot() == SystemStrings.str_spawn_item ||
                         createObjectAction.getDot() == SystemStrings.str_spawn_food )
                    {
                        Str descriptorName = Globals.Descriptors
                                            .getDescriptor( createObjectAction.getRole() )
                                            .getName();
                        Str seq = createObjectAction.getSequence();

                        // An empty sequence falls back to work0 for the spawned-object descriptor
                        // lookup.
                        if ( Str.isNullOrEmpty( seq ) )
                        {
                            seq = SystemStrings.str_work0;
                        }

                        GameObjectDescriptor spawnObjGameObjDesc = Globals.Descriptors
                                                                  .getGameObjectDescriptor(
                                                                      descriptorName,
                                                                      seq,
                                                                      createObjectAction.getObjName()
                                                                       );

                        if ( spawnObjGameObjDesc != null )
                        {
                            FeatureBase returnToBaseFeature = spawnObjGameObjDesc.getFeature( SystemStrings.str_returnedToBase );
                            if ( returnToBaseFeature != null )
                            {
                                ActionBase actionByType = returnToBaseFeature.getActionByType( SystemStrings.str_changeVariables );
                                ChangeVariablesAction changeVariables = actionByType as ChangeVariablesAction;

                                if ( changeVariables != null )
                                {
                                    List<CalcVarBase> myVariables = changeVariables.myVariables;

                                    if ( myVariables.Count > 0 )
                                    {
                                        resourcesList.AddRange( myVariables );
                                        return true;
                                    }
                                }
                            }
                        }

                        break;
                    }
                }
            }
            
            // Any path that did not append resources reports time 0, so fillLineProductionInfo
            // treats it as no item production.
            productionTime = 0;
            return false;
        }

        /// <summary>
        /// Returns true only when every cost variable's global value is at least its cost and the
        /// workers requirement is met. Workers count as met when there is no action, the actor is
        /// empty, or enough workers of that role exist. Both local flags mark a shortfall despite
        /// their names. Example: cost 10 with 12 in stock and 2 of 2 workers gives true.
        /// </summary>
        protected bool isEnoughResourcesAndWorkersToWorkWithMyLastEntity()
        {
            bool enoughtResources = false;
            bool enoughtWorkers = false;

            FeatureCallbackRegistry featureRegistry = myLastEntity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
            if (featureRegistry != null)
            {
                FeatureBase queueForWorkFeature = featureRegistry.descriptor.getFeature(SystemStrings.str_queueForWork);
                if (queueForWorkFeature != null)
                {
                    List<CalcVarBase> cost = queueForWorkFeature.getCost();
                    for (int index = 0; index < cost.Count; index++)
                    {
                        if (TypeConvert.asFloat(Globals.MainLogic.getVariable(cost[index].getName()).getValue()) < TypeConvert.asFloat(cost[index].getValue()))
                        {
                            enoughtResources = true;
                            break;
                        }
                    }


                    QueueForWorkAction queueForWorkAction = queueForWorkFeature.getActionByType(SystemStrings.str_queueForWork) as QueueForWorkAction;
                    if (queueForWorkAction != null && !Str.isNullOrEmpty(queueForWorkAction.myActor) && UnitWorkQueue.getTotalWorkersCount(queueForWorkAction.myActor) < queueForWorkFeature.getWorkersAmount())
                    {
                        enoughtWorkers = true;
                    }
                }
            }
            return !enoughtResources && !enoughtWorkers;
            
        }
        
        /// <summary>
        /// Chooses the view from the current shortfall check. It is used on click, whereas hover
        /// always starts in the required view.
        /// </summary>
        public void setPopupType()
        {
            if (isEnoughResourcesAndWorkersToWorkWithMyLastEntity())
            {
                myType = LevelInfoPopupType.RequiredResourcesAndWorkers;
            }
            else
            {
                myType = LevelInfoPopupType.NotEnoughResourcesAndWorkers;
            }
        }

        /// <summary>
        /// Tears down PopupTiming, then forces a hide. It runs on level load and unload and when
        /// this object is destroyed.
        /// </summary>
        private void cleanUp()
        {
            myPopupTiming.destroy();
            hidePopup(true);
        }

        public virtual void showNow()
        {
            setActive(true);
        }

        public virtual void hideNow()
        {
            setActive(false);
        }

        public void enablePopup(bool isEnabled)
        {
            myIsShowEnabled = isEnabled;
        }

        private void _hidePopup()
        {
            hideNow();
        }

        /// <summary>
        /// Stops the periodic refresh right away, even when PopupTiming delays the actual hide. The
        /// default timeout of -1 is passed through unchanged.
        /// </summary>
        public void hidePopup(bool forcedHide=false, int hideTimeOut=-1)
        {
            cancelUpdateDataJobs();
            
            myPopupTiming.queueHidePopup(forcedHide, _hidePopup, hideTimeOut);
        }

        
        /// <summary>
        /// Does nothing while showing is disabled. Otherwise it stops any running refresh, records
        /// the entity and optional position, and queues the show. When PopupTiming runs it, a
        /// periodic refresh starts, one immediate refresh runs, and the popup becomes visible.
        /// </summary>
        public void showPopup(Entity entity, Vector3 position=default(Vector3), int showTimeOut=-1)
        {
            if (!myIsShowEnabled)
            {
                return;
            }
            
            cancelUpdateDataJobs();
            
            myLastEntityPosition = position;
            myLastEntity = entity;

            myPopupTiming.queueShowPopup(delegate ()
                                           {
                                               myUpdateInfoPopupJob = Globals.SecondaryTicker.CreateJob(levelInfoPopupUpdateTime,
                                                                                               infoPopupUpdater,
                                                                                               "UpdateInfoPopupJob",
                                                                                               true,
                                                                                               0);
                                               updatePopupInfo();
                                               showNow();
                                           }, _hidePopup, showTimeOut);
        }
        
        
        private void infoPopupUpdater()
        {

            updatePopupInfo();
        }
        
        /// <summary>
        /// Cancels and clears the periodic refresh job, if any. Calling it repeatedly is harmless
        /// because the field is null afterwards.
        /// </summary>
        private void cancelUpdateDataJobs()
        {
            if (myUpdateInfoPopupJob != null)
            {
                Globals.SecondaryTicker.CancelJob(myUpdateInfoPopupJob);
                myUpdateInfoPopupJob = null;
            }
        }

        /// <summary>
        /// Returns true to abort the refresh when there is no entity. Otherwise it switches to the
        /// required view once the shortfall is gone, never back to the shortfall view, and resets
        /// the description for updateInformation to refill.
        /// </summary>
        private bool clearPopup()
        {
            if (myLastEntity == null)
            {
                return true;
            }

            if (isEnoughResourcesAndWorkersToWorkWithMyLastEntity())
            {
                myType = LevelInfoPopupType.RequiredResourcesAndWorkers;
            }
            myDescription = string.Empty;

            return false;
        }
        
        /// <summary>
        /// An explicit non-zero position wins. Otherwise the mesh animator's world position is
        /// used, and zero if the entity has no MeshAnimation.
        /// </summary>
        protected UnityEngine.Vector3 getLastEntityPosition()
        {
            if (myLastEntityPosition != default(Vector3))
            {
                return myLastEntityPosition;
            }

            MeshAnimation meshAnimation = myLastEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (meshAnimation != null)
            {
                return meshAnimation.Animator.transform.position;
            }

            return Vector3.zero;
        }
        
        /// <summary>
        /// Clamps x to between the camera's left edge plus half the popup width and its right edge
        /// minus half. The right bound is applied first, so the left bound wins if the view is
        /// narrower than the popup. Example: right 10, left -10, width 4 turns 9 into 8.
        /// </summary>
        protected float clampX(float x)
        {
            float rightX = Mathf.Min(x, CameraUtils.getRightTopPoint().x - getControlWidth() / 2f);
            rightX = Mathf.Max(rightX, CameraUtils.getLeftTopPoint().x + getControlWidth() / 2f);
            return rightX;
        }

        /// <summary>
        /// Only caps y at the camera's top edge; there is no lower bound.
        /// </summary>
        protected float clampY(float y)
        {
            return Mathf.Min(y, CameraUtils.getRightTopPoint().y);
        }

    }
}
