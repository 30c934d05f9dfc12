/*
 * Runs a new-player form. The name field starts with a localized default name. A job on the
 * primary ticker keeps calling displayInputCorrectness to show the correct or incorrect markers.
 * The create button runs the same getInputError check before asking Globals.Tracker to create the
 * player. A successful create selects the new player, runs the closed delegate and destroys the
 * window, while any failure goes to setErrorText, which shows the message and schedules its
 * clearing. The destroy handler cancels the validation job, so the job ends with the window.
 */
using System;
using System.Linq;
using App.Collections;
using AppGlobals;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
    public class CreatePlayerWindow : UIWindowBase
    {
        private static readonly Str NEW_PLAYER_NAME = Str.create("%NEW_PLAYER_NAME%");
        private static readonly Str PLAYER_ALREADY_EXISTS = Str.create("%PLAYER_ALREADY_EXISTS%");

        private ni.game.based.ui.InputFieldObject myUserNameInputField;
        private ni.game.based.text.TextObjectTMP myErrorText;

        private Job myCancelShowErrorTextJob;
        private ni.game.based.MeshAnimatorObject myCorrectFieldL;
        private ni.game.based.MeshAnimatorObject myCorrectFieldR;
        private ni.game.based.MeshAnimatorObject myIncorrectFieldL;
        private ni.game.based.MeshAnimatorObject myIncorrectFieldR;
        private Job myDisplayInputCorrectnessJob;
        /// <summary>
        /// Optional callback that runs only after a player was created, just before destroy; the
        /// back button does not call it.
        /// </summary>
        private VoidCallback myClosedDelegate;

        public CreatePlayerWindow()
        {
        }

        public void setClosedDelegate(VoidCallback closedDelegate)
        {
            myClosedDelegate = closedDelegate;
        }

        override protected void onCreated()
        {
            base.onCreated();
			myUserNameInputField = getChildByName<ni.game.based.ui.InputFieldObject>("UserNameInputField");
            myUserNameInputField.setText(Globals.Platform.LocalizeKey(NEW_PLAYER_NAME));

            myCorrectFieldL = getChildByName<ni.game.based.MeshAnimatorObject>("correctFieldL");
            myCorrectFieldR = getChildByName<ni.game.based.MeshAnimatorObject>("correctFieldR");
            myIncorrectFieldL = getChildByName<ni.game.based.MeshAnimatorObject>("incorrectFieldL");
            myIncorrectFieldR = getChildByName<ni.game.based.MeshAnimatorObject>("incorrectFieldR");

            myErrorText = getChildByName<ni.game.based.text.TextObjectTMP>("TEXT_INCORRECT_ENTER");
            // The error text child may be missing; setErrorText checks for that, so errors are
            // then simply not shown.
            if (myErrorText != null)
            {
                myErrorText.setText(string.Empty, string.Empty);
            }

            // The same GameSettings value also bounds the length check in getInputError.
            myUserNameInputField.setCharacterLimit(GameSettings.MaxPlayerNameLength());
            myUserNameInputField.setOnValueChangedDelegate(() =>
            {
            });

            var b = getChildByName<ni.game.based.ui.NIButtonMesh>("CreatePlayer_button");
            if (b != null)
            {
                b.addListener((ni.game.based.ui.NIButtonBaseMesh btn) =>
                {
                    string errorText = getInputError();
                    // An empty string from getInputError means the name passed every check.
                    if (errorText == string.Empty)
                    {
						String inputText = myUserNameInputField.getText();
                        if (Globals.Tracker.CreatePlayer(inputText))
                        {
                            // Selects the last player index, count - 1; e.g. three players after
                            // the create gives index 2.
                            Globals.Tracker.setCurrentPlayerIndex(Globals.Tracker.GetPlayerCount() - 1);

                            if (myClosedDelegate != null)
                            {
                                myClosedDelegate();
                            }

                            destroy();
                        }
                        else
                        {
                            // A false result is reported as the name already existing, with the
                            // typed name formatted into the localized message.
                            setErrorText(string.Format(Globals.Platform.LocalizeKey(PLAYER_ALREADY_EXISTS), inputText));
                        }
                    }
                    else
                    {
                        setErrorText(errorText);
                    }
                });
            }

            // The markers are refreshed by this ticker job with 200, not by the field's
            // value-changed delegate, which is empty; the destroy handler below cancels the job.
            myDisplayInputCorrectnessJob = Globals.PrimaryTicker.CreateJob(200, () =>
                {
                    displayInputCorrectness();
                }, "DisplayInputCorrectnessJob", true);

            addDestroyHandler(new ni.events.HookHandler(() =>
            {
                if (myDisplayInputCorrectnessJob != null)
                {
                    Globals.PrimaryTicker.CancelJob(myDisplayInputCorrectnessJob);
                }
            }));

            b = getChildByName<ni.game.based.ui.NIButtonMesh>("Back_button");
            if (b != null)
            {
                b.addListener((ni.game.based.ui.NIButtonBaseMesh btn) =>
                {
                    destroy();
                });
            }
        }

        /// <summary>
        /// Shows exactly one marker pair: the correct pair when getInputError returns empty,
        /// otherwise the incorrect pair. Each marker is null-checked, so missing children are
        /// skipped.
        /// </summary>
        private void displayInputCorrectness()
        {
            if (getInputError() == string.Empty)
            {
                if (myIncorrectFieldL != null)
                {
                    myIncorrectFieldL.setActive(false);
                }
                if (myIncorrectFieldR != null)
                {
                    myIncorrectFieldR.setActive(false);
                }

                if (myCorrectFieldL != null)
                {
                    myCorrectFieldL.setActive(true);
                }
                if (myCorrectFieldR != null)
                {
                    myCorrectFieldR.setActive(true);
                }
            }
            else
            {
                if (myIncorrectFieldL != null)
                {
                    myIncorrectFieldL.setActive(true);
                }
                if (myIncorrectFieldR != null)
                {
                    myIncorrectFieldR.setActive(true);
                }

                if (myCorrectFieldL != null)
                {
                    myCorrectFieldL.setActive(false);
                }
                if (myCorrectFieldR != null)
                {
                    myCorrectFieldR.setActive(false);
                }
            }
        }

        /// <summary>
        /// Checks run in order and the first failure wins; each result is a localization key
        /// string, and empty means valid. Whitespace-only names are caught before the character
        /// test. A name like "Ann Lee" therefore fails only at the letters-and-digits check, and a
        /// letter the field's font lacks fails there too.
        /// </summary>
        private string getInputError()
        {
            string inputText = myUserNameInputField.getText();
            if (string.IsNullOrEmpty(inputText))
            {
                return "%EMPTY_PLAYER_NAME%";
            }
            if (inputText.Trim().Length == 0)
            {
                return "%NAME_CANT_CONSIST_ONLY_SPACES%";
            }
            if (inputText.Length > GameSettings.MaxPlayerNameLength())
            {
                return "%LONG_PLAYER_NAME%";
            }
            // Both predicates must hold for every character; an empty string never reaches this
            // point.
            if (!inputText.All(char.IsLetterOrDigit) ||
                !inputText.All(myUserNameInputField.isCharExistsInFont))
            {
                return "%NAME_MUST_CONSIST_ONLY_LETTERS_AND_NUMBERS%";
            }
            return string.Empty;
        }

        private void setErrorText(string text)
        {
            // Cancelling the pending clear first stops an older job from wiping a newer message
            // early; e.g. a second error shown 1500 after the first still stays its full 2000.
            if (myCancelShowErrorTextJob != null)
            {
                Globals.PrimaryTicker.CancelJob(myCancelShowErrorTextJob);
            }

            // With no error text child, nothing is shown and no clear job is created.
            if (myErrorText != null)
            {
                myErrorText.setText(text, string.Empty);
                myCancelShowErrorTextJob = Globals.PrimaryTicker.CreateJob(2000, () =>
                {
                    myErrorText.setText(string.Empty, string.Empty);
                }, "CancelShowErrorTextJob", false);
            }
        }
    }
}
