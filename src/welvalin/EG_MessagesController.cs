using System;
using System.Collections.Generic;

namespace welvalin{
	//lets define some types of actions to pass through it where messages are posted
	//using the delegate method
	public static class EG_MessagesController<U> // U is the data to pass if any
	{
		// create a dictionary to track all the different message types that exists
		private static Dictionary<int, List<Action<U>>> messageTable = new Dictionary<int, List<Action<U>>>(500);

		//add listeners
		public static void AddObserver(int messageType, Action<U> handler)
		{
			List<Action<U>> handlers = null;
			// Each closed U type gets its own static table, so the same int id under different U
			// types reaches different listeners.
			if (!messageTable.TryGetValue(messageType, out handlers))// exists already? 
			{
				handlers = new List<Action<U>>();
				messageTable.Add (messageType, handlers); // add a message in the dictionary
			}

			// The same delegate is never added twice, so one Post calls it once.
			if (!handlers.Contains (handler))
			{
				messageTable [messageType].Add (handler); // add handler to dictionary to the existing message type
			}
		}

		//remove listeners
		public static void RemoveObserver(int messageType, Action<U> handler)
		{
			List<Action<U>> handlers = null;
			if (messageTable.TryGetValue(messageType, out handlers))// exists already? 
			{
				if (handlers.Contains(handler))
				{
					handlers.Remove(handler);
				}
			}
		}

		//post generating a message to all the observers
		public static void Post(int messageType, U param)
		{
			List<Action<U>> handlers = null;
			if (messageTable.TryGetValue(messageType, out handlers)) // exists already? 
			{
				if (handlers.Count == 0)
				{
					return;
				}

				// Going backwards lets a handler remove itself during Post without skipping
				// others, and handlers added during Post wait for the next one.
				for (int i = handlers.Count - 1; i > -1; --i)
				{
					handlers [i] (param);
				}
			}
		}

		/// <summary>
		/// Drops every listener for this id; later Posts for it do nothing until AddObserver is
		/// called again.
		/// </summary>
		public static void ClearMessageTable(int messageType)
		{
			if (messageTable.ContainsKey(messageType))
			{
				messageTable.Remove(messageType);
			}
		}

		public static void ClearMessageTable()
		{
			messageTable.Clear();
		}

		public static void AddObserver(uint messageType, Action<U> handler)
		{
			AddObserver((int)messageType, handler);
		}

		public static void RemoveObserver(uint messageType, Action<U> handler)
		{
			RemoveObserver((int)messageType, handler);
		}

		public static void Post(uint messageType, U param)
		{
			Post((int)messageType, param);
		}
	}
}
