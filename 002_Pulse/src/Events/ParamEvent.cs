/*
 * Generic events that carry one, two or three read-only payload values. Each arity is a separate
 * class derived directly from Event, so none of them inherits from another.
 */
namespace Pulse.Events
{
	public class ParamEvent<T>: Event
	{
		public readonly T Param;
		
		public ParamEvent(T param)
		{
			Param = param;
		}
	}
	
	public class ParamEvent<T, U>: Event
	{
		public readonly T Param1;
		public readonly U Param2;
		
		public ParamEvent(T param1, U param2)
		{
			Param1 = param1;
			Param2 = param2;
		}
	}

	public class ParamEvent<T, U, V>: Event
	{
		public readonly T Param1;
		public readonly U Param2;
		public readonly V Param3;
		
		public ParamEvent(T param1, U param2, V param3)
		{
			Param1 = param1;
			Param2 = param2;
			Param3 = param3;
		}
	}
}
