/*
 * Builds the behaviour trees for units and registers each one with AIEngine under a state key. The
 * trees link to one another through SetB3 nodes that carry other registered keys:
 * returnToBaseSwitch, runToWork, runToBase and idle point into each other. The pathFollowing tree
 * ends by setting emptyBrain, which holds only an EmptyNode.
 */
using ni.ai.b3;
using ni.ai.b3.nodes;
using ni.game.logic;
using ni.utils.str;
using App.Data;
using App.Math;

namespace hermes.ai
{
	public class HermesAI
	{
		public HermesAI ()
		{
		}

		/// <summary>
		/// Reading AppConfig.WorkerIdleTimeAfterJob below triggers AppConfig's one-time JSON load
		/// if no other AppConfig member has been used yet. The value is stored in the RandomDelay
		/// node when it is built.
		/// </summary>
		public static void initAI ()
		{
			Node isRunToAction = new Sequence (string.Empty, new IfBoolVar (SystemStrings.str_IsRunningToWork), new IfAtPlaceNode (), new SetBoolVar (SystemStrings.str_IsRunningToWork, false));
			Node workCancelled = new Sequence (string.Empty, new IfWorkCancelledNode (), new SetB3 (AIEngine.myLookupTable, SystemStrings.str_returnToBaseSwitch));
			// switch2work is a single node instance shared by delayAndGetIncome, the idle selector
			// and the idle tree itself. Any state that node keeps is therefore shared across those
			// trees.
			Node switch2work = new Sequence (string.Empty, new IfThereIsWorkNode (), new GetWorkNode (), new SetB3 (AIEngine.myLookupTable, SystemStrings.str_runToWork));
			Node at_action = new Sequence (string.Empty, new SetAnimation (null, false), new LookAtUserNode (50), new IfThereIsWorkNode ());
			Node checkRole = new Selector (string.Empty, new NegationDecorator (new CheckRole (Str.create ("worker"))), at_action);
			Node delayAndGetIncome = new Sequence (string.Empty, new RandomDelay (AppConfig.WorkerIdleTimeAfterJob (), 300, checkRole), new SetAnimation (SystemStrings.str_actorSequenceOnFinish, true), new AlwaysSuccess (switch2work));
			Node checkBagAvailable = new Selector (string.Empty, new IfBoolVar (SystemStrings.str_actorBagOnFinish), delayAndGetIncome);
			Node runToWork = new Sequence (string.Empty, new UnitWorkNode (), checkBagAvailable);
			Node runWorkDecrActions = new Sequence (string.Empty, isRunToAction, runToWork, new SetB3 (AIEngine.myLookupTable, SystemStrings.str_returnToBaseSwitch));
			Node sel1 = new Selector (string.Empty, workCancelled, runWorkDecrActions);
			Node returnToBase = new Sequence (string.Empty, new ReturnToBaseNode (), new SetB3 (AIEngine.myLookupTable, SystemStrings.str_runToBase));
			Node parkAtBase = new Sequence (string.Empty, new IfAtPlaceNode (), new SetAnimation (null, false), new ParkAtBaseNode (), new SetB3 (AIEngine.myLookupTable, SystemStrings.str_idle));
			Node idle = new Selector (string.Empty, switch2work, parkAtBase);
			AIEngine.addBTree (SystemStrings.str_returnToBaseSwitch, returnToBase);
			AIEngine.addBTree (SystemStrings.str_runToWork, sel1);
			AIEngine.addBTree (SystemStrings.str_runToBase, idle);
			AIEngine.addBTree (SystemStrings.str_idle, switch2work);
			AIEngine.addBTree (SystemStrings.str_emptyBrain, new EmptyNode ());

			Node passiveAction = new Sequence (string.Empty, new IfAtPlaceNode (), new DoActionsFromBlackboard (Str.create ("actionsAtPlace")), new SetB3 (AIEngine.myLookupTable, SystemStrings.str_emptyBrain));
			AIEngine.addBTree (SystemStrings.str_pathFollowing, passiveAction);
		}
	}
}
