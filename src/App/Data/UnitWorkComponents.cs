/*
 * Small components and a pool used by unit work: a Str-keyed value map, a holder for a Blackboard,
 * and a pool of Bits objects.
 */
using App.Caching;
using App.Collections;
using ni.ai.b3;
using ni.utils.bits;
using ni.utils.str;

namespace App.Data
{
    public class WorkBlackboard : Component2
    {
        public static int BlackboardTypeId = TypeIdRegistry.GetForType(typeof(WorkBlackboard)).GetId();
        public HashMap<Str, object> values = new HashMap<Str, object>();
        public override void Reset() => values.Clear();
    }

    public class NodeBlackboardHolder : Component2
    {
        public static int BlackboardTypeIdValue = TypeIdRegistry.GetForType(typeof(NodeBlackboardHolder)).GetId();
        public Blackboard blackboard;
        public override void Reset() => blackboard = null;
    }

    public class BitsCollection : ObjectPool2, IValueProvider, IObjectReceiver
    {
        public BitsCollection()
        {
            Initialize(string.Empty, 256, this, this, null);
        }

        /// <summary>
        /// Clears the Bits it is given, so one that reaches a caller through this hook carries no
        /// earlier bits.
        /// </summary>
        public void OnAcquire(object component)
        {
            Bits bits = (Bits)component;
            bits.clear();
        }

        public object Create(string descriptor) => new Bits();
        public object Create() => new Bits();
        public string Describe() => string.Empty;
    }
}
