/*
 * Factory for one BaseObject subtype: it creates instances through BaseObject.createObject,
 * destroys them with destroy, and reports the type and whether instances load from a file.
 */
using System;

namespace ni.game.based
{
	public class BaseObjectFabric<T> : IBaseObjectFabric
	where T : BaseObject
	{
		private readonly bool myNeedLoadFromFile;
		private readonly bool myCallOnCreate;

		public BaseObjectFabric(bool callOnCreate, bool needLoadFromFile)
		{
			myNeedLoadFromFile = needLoadFromFile;
			myCallOnCreate = callOnCreate;
		}

		public bool needLoadFromFile()
		{
			return myNeedLoadFromFile;
		}

		public BaseObject createInstance()
		{
			// a window loaded from its file gets onCreated from the load
			return BaseObject.createObject<T>(typeof(T), myCallOnCreate && !myNeedLoadFromFile);
		}

		public Type getType()
		{
			return typeof(T);
		}

		public void destroyInstance(BaseObject bo)
		{
			bo.destroy();
		}
	}
}
