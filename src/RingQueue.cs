/*
 * Keeps a growable circular byte buffer. Enqueue writes at tail, wrapping to index 0, and enlarges
 * the array when the data would not fit. Dequeue copies from head. GetPacketLength peeks at a
 * big-endian 16-bit length without consuming it. head, tail and size are the shared state, and
 * size tells full from empty when head equals tail.
 */
using System;
using System.Net;

public class RingQueue
{
    private int head;
    private int tail;
    private int size;
    private byte[] buffer;

    public RingQueue(int len)
    {
        buffer = new byte[len];
    }

    public int Length
    {
        get { return size; }
    }

    public void Clear()
    {
        head = 0;
        tail = 0;
        size = 0;
    }

    /// <summary>
    /// Moves the live bytes to index 0 of the new array. It copies in one piece when head is below
    /// tail, and in two pieces, head to the end and then 0 to tail, when the data wraps or fills
    /// the array.
    /// </summary>
    private void SetCapacity(int capacity)
    {
        byte[] destinationArray = new byte[capacity];
        if (size > 0)
        {
            if (head < tail)
            {
                Buffer.BlockCopy(buffer, head, destinationArray, 0, size);
            }
            else
            {
                Buffer.BlockCopy(buffer, head, destinationArray, 0, buffer.Length - head);
                Buffer.BlockCopy(buffer, 0, destinationArray, buffer.Length - head, tail);
            }
        }

        head = 0;
        tail = this.size;
        this.buffer = destinationArray;
    }

    public UInt16 GetPacketLength()
    {
        // Needs at least 3 queued bytes, so with exactly 2 it returns 0. Bytes 0x01 0x02 give 258
        // on any host. The ushort cast keeps large values, so 0xFF 0xFE gives 65534.
        if (size >= 3)
        {
            // Reads buffer[head] and the byte after it, wrapping to index 0 at the array end.
            short len = BitConverter.ToInt16(new byte[] { buffer[head], buffer[(head + 1) % buffer.Length] }, 0);
            return (UInt16)IPAddress.NetworkToHostOrder(len);
        }

        return 0;
    }

    // 有多少数据刷入多少数据
    public void Enqueue(byte[] eqBuffer, int offset, int len)
    {
        // Grows to the next multiple of 2048. With size 100 and len 2000, the data needs 2100, and
        // (2100 + 2047) & ~2047 is 4096.
        if ((size + len) > buffer.Length)
            SetCapacity((size + len + 2047) & ~2047);

        if (head < tail)
        {
            int headTailSize = buffer.Length - tail;
            if (headTailSize >= len)
            {
                Buffer.BlockCopy(eqBuffer, offset, buffer, tail, len);
            }
            else
            {
                Buffer.BlockCopy(eqBuffer, offset, buffer, tail, headTailSize);
                Buffer.BlockCopy(eqBuffer, offset + headTailSize, buffer, 0, len - headTailSize);
            }
        }
        else
        {
            Buffer.BlockCopy(eqBuffer, offset, buffer, tail, len);
        }

        tail = (tail + len) % buffer.Length;
        size += len;
    }

    public void Enqueue(byte[] buffer)
    {
        Enqueue(buffer, 0, buffer.Length);
    }

    // 最多出队给定长度的数据，如果可以出队则一定出队指定长度的数据
    public int Dequeue(byte[] dqBuffer, int offset, int len)
    {
        // 数据不足，最多出队所有数据
        if (len > size)
            len = size;

        if (len == 0)
        {
            return 0;
        }

        if (head < tail)
        {
            Buffer.BlockCopy(buffer, head, dqBuffer, offset, len);
        }
        else
        {
            int headTailSize = buffer.Length - head;
            if (headTailSize >= len)
            {
                Buffer.BlockCopy(buffer, head, dqBuffer, offset, len);
            }
            else
            {
                Buffer.BlockCopy(buffer, head, dqBuffer, offset, headTailSize);
                Buffer.BlockCopy(buffer, 0, dqBuffer, offset + headTailSize, len - headTailSize);
            }
        }

        head = (head + len) % buffer.Length;
        size -= len;
        // An emptied queue restarts at index 0, so the next Enqueue takes the single-copy branch.
        if (size == 0)
        {
            this.head = 0;
            this.tail = 0;
        }

        return len;
    }

    // 缓存中是否足够数量的数据
    public bool HasDatas(int len)
    {
        return (size >= len);
    }
}
