/*
 * Sorts entities by their TransformController's PositionY in descending order: if x has Y 5 and y
 * has Y 2, Compare returns -1 and x comes first. Both entities must carry that component.
 */
using System.Collections.Generic;
using App.Caching;
using Events;
using Entity = Events.Entity;

namespace EditorFactories
{
	public class OrderComparer<T> : IComparer<T> where T : Entity
	{
		public OrderComparer()
		{
		}

		public int Compare(T x, T y)
		{
			TransformController compareByKeyComponent = x.GetComponentById<TransformController>(TransformController.TypeId);
			TransformController compareByKeyComponent2 = y.GetComponentById<TransformController>(TransformController.TypeId);
			int result;
			if (compareByKeyComponent.PositionY < compareByKeyComponent2.PositionY)
			{
				result = 1;
			}
			else if (compareByKeyComponent.PositionY > compareByKeyComponent2.PositionY)
			{
				result = -1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
	}
}
