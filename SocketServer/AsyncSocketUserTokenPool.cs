/*
 * Keeps reusable AsyncSocketUserToken objects on a last-in, first-out stack. Push and Pop each
 * lock the stack while changing it.
 */
using System;
using System.Collections.Generic;
namespace SocketServer
{
	public class AsyncSocketUserTokenPool
	{
		private Stack<AsyncSocketUserToken> m_pool;

		public int Count => m_pool.Count;

		/// <summary>
		/// The capacity only sizes the stack at the start. More tokens can still be pushed later.
		/// </summary>
		public AsyncSocketUserTokenPool(int capacity)
		{
			m_pool = new Stack<AsyncSocketUserToken>(capacity);
		}

		public void Push(AsyncSocketUserToken item)
		{
			if (item == null)
			{
				throw new ArgumentException("Items added to a AsyncSocketUserToken cannot be null");
			}
			lock (m_pool)
			{
				m_pool.Push(item);
			}
		}

		public AsyncSocketUserToken Pop()
		{
			AsyncSocketUserToken result;
			lock (m_pool)
			{
				result = m_pool.Pop();
			}
			return result;
		}
	}
}
