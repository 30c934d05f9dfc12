/*
 * Holds one value of an indexed field and leaves key creation and comparison to its field handler,
 * so keys from one handler share that handler's ordering.
 */
using AppGlobals;

namespace App.Data
{
	internal class IndexKey : DataNode
	{
		private IFieldHandler myHandler;

		private object myValue;

		public IndexKey(IFieldHandler handler)
		{
			myHandler = handler;
		}

		public virtual object GetValue()
		{
			return myValue;
		}

		public virtual void SetValue(object value)
		{
			myValue = value;
		}

		/// <summary>
		/// Builds a new key through the handler rather than copying this one, so a handler that
		/// makes its own key subclass gets one back.
		/// </summary>
		public IndexKey With(object value)
		{
			IndexKey key = myHandler.CreateKey();
			key.SetValue(value);
			return key;
		}

		public virtual int CompareTo(IndexKey other)
		{
			return myHandler.Compare(myValue, other.GetValue());
		}

		/// <summary>
		/// Two keys match when the handler's comparison gives 0.
		/// </summary>
		public virtual bool Matches(IndexKey other)
		{
			return CompareTo(other) == 0;
		}
	}
}
