/*
 * A growable byte buffer that keeps received bytes not yet consumed at its start. Every operation
 * locks on the instance, so a writer and a reader on different threads each see whole writes.
 * GetBytes returns a copy, and Clear(count) drops consumed bytes by moving the rest to the front.
 */
using System;

namespace SocketServer
{
    /// <summary>
    /// 接收缓冲区：通讯线程写入，处理线程读取与清除
    /// </summary>
    public class DynamicBufferManager
    {
        private byte[] m_buffer;

        public int DataCount { get; private set; }

        public DynamicBufferManager(int size)
        {
            m_buffer = new byte[size];
        }

        public void WriteBuffer(byte[] buffer, int offset, int count)
        {
            lock (this)
            {
                if (DataCount + count > m_buffer.Length)
                {
                    // Grows to at least double the size: 1024 bytes holding 1000 plus a 100-byte
                    // write become 2048, and the existing contents are kept.
                    Array.Resize(ref m_buffer, Math.Max(m_buffer.Length * 2, DataCount + count));
                }
                Array.Copy(buffer, offset, m_buffer, DataCount, count);
                DataCount += count;
            }
        }

        public byte[] GetBytes()
        {
            lock (this)
            {
                byte[] data = new byte[DataCount];
                Array.Copy(m_buffer, data, DataCount);
                return data;
            }
        }

        /// <summary>
        /// 清除前count个字节，0或不少于DataCount时全部清除
        /// </summary>
        public void Clear(int count)
        {
            lock (this)
            {
                // Out-of-range counts clear everything: Clear(0), a negative count and
                // Clear(DataCount + 5) all empty the buffer.
                if (count <= 0 || count >= DataCount)
                {
                    DataCount = 0;
                    return;
                }
                // Example: with DataCount 10, Clear(4) moves bytes 4-9 to 0-5 and leaves DataCount
                // at 6.
                Array.Copy(m_buffer, count, m_buffer, 0, DataCount - count);
                DataCount -= count;
            }
        }

        public void Clear()
        {
            Clear(0);
        }
    }
}
