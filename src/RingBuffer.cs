/*
 * A fixed-size byte ring shared by one writer and one reader. Both indices only grow; the array
 * position is the index modulo size, and the fill level is writeIndex minus readIndex. The writer
 * copies data in with WriteDatas, which waits while the ring is full. The reader looks at data
 * with GetDatas or GetSizeDatas, which never move the read index, and then consumes it with
 * ReadMove.
 */
using System;
using System.Threading;

public class RingBuffer
{
	//数据在buff中的开始下标，读下标，没有锁,因为只有一个消费者
	volatile int readIndex;			

	//数据在buff中的结束下标，写下标,没有锁,因为只用一个生产者
	volatile int writeIndex;		

	//如果 readIndex == writeIndex 表示可读数据为空
	//如果 writeIndex - readIndex >= size 表示可写空间已经满。

	//缓冲区数组
	volatile byte[] mBuff;			

	//不可改变
	readonly int size;

	public RingBuffer(int InBuffBytes)
	{
		mBuff = new byte[InBuffBytes];
		readIndex = 0;
		writeIndex = 0;
		size = InBuffBytes;
	}

	public void ClearDatas()
	{
		readIndex = 0;
		writeIndex = 0;
	}

	//判断环缓冲区是否有足够的长度可读
	public bool HasDatas(int InBytes)
	{
		return (writeIndex - readIndex >= InBytes);
	}

	public bool HasData()
	{
		return (writeIndex - readIndex > 0);
	}

	//判断当前缓冲区是否已满
	public bool IsFull() 
	{
		return (writeIndex - readIndex >= size);
	}

	//获取最大可写内存大小，以及对应数组的段的下标(指向此数组mBuff[writeIndex%size])，不考虑Population
	public byte[] GetFreeMem(ref int OutBytes, ref int OutIdx)
	{
		// Blocks the writing thread, polling every millisecond, until the reader frees space.
		while(IsFull())
		{
			Debugger.LogError("ring buffer is full");
			Thread.Sleep(1);
		}
		int mw = writeIndex % size;
		int mr = readIndex % size;

		//buff : {....startIndex..................endIndex.....} 已经存储的Population
		//buff : {...................endIndex...startIndex....} 已经存储的Population
		//buff : {(end空闲)startIndex..................endIndex(start空闲)} 已经存储的Population
		//buff : {....startIndex..................(endindex,start空闲)} 已经存储的Population
		if (mw >= mr)
		{
			//写下标大于读下标，情况 1 3 4
			OutBytes = size - mw;
			// Only the contiguous free run is returned. For example, size 8 with read at 2 and
			// write at 5 gives 3 bytes at 5; the bytes before the read position are offered on a
			// later call.
			OutIdx = mw;
		}
		else if (mr > mw)
		{
			//写下标小于读下标,情况 2
			OutBytes = mr - mw;
			OutIdx = mw;
		}
		return mBuff;
	}

	public void WriteDatas(byte[] Indata)
	{
		int leftWriteCount = Indata.Length;			//还有多少数据需要拷贝
		int idx = 0;
		int outLength = 0;
		while (leftWriteCount > 0)
		{
			byte[] data = GetFreeMem(ref outLength, ref idx);
			int tmp = Math.Min(outLength, leftWriteCount);
			// The source offset is the count already copied.
			Buffer.BlockCopy(Indata, Indata.Length - leftWriteCount, data, idx, tmp);
			this.writeIndex += tmp;
			leftWriteCount -= tmp;
		}
	}

	//获得的实际数据的长度，以及从这个数组的idx下标开始读
	public bool GetDatas(ref int OutBytes, ref byte[] Out, ref int OutIdx)
	{
		if (!HasData())
		{
			return false;
		}

		//buff : ....startIndex...............population............endIndex....
		//buff : ....endIndex..................population.........startIndex....
		//buff : {(end空闲)startIndex..................endIndex(start空闲)} Population

		int mw = writeIndex % size;
		int mr = readIndex % size;

		//获得实际数据的长度，并且保存数据的开始下标
		if (mw > mr)
		{
			//写索引在前 例子1
			OutBytes = mw - mr;
			OutIdx = mr;
		}
		else if (mr >= mw)
		{
			//读索引在前或者相同,例子2,以及例子3
			OutBytes = size - mr;
			OutIdx = mr;
		}
		Out = mBuff;
		return true;
	}

	public bool GetSizeDatas(int InBytes, ref byte[] Out, ref int OutIdx)
	{
		if (!HasDatas(InBytes))
		{
			return false;
		}

		int mw = writeIndex % size;
		int mr = readIndex % size;
		
		// When write is ahead, HasDatas already ensures the InBytes lie before it without
		// wrapping.
		if (mw > mr)
		{
			//写索引在前 情况 3
			Out = mBuff;
			OutIdx = mr;
		}
		else if (mr >= mw)
		{
			if (size - mr >= InBytes)
			{
				//读索引在前或者相同 情况 1 但是读数据长度< 实际数据的长度 
				Out = mBuff;
				OutIdx = mr;
			}
			else
			{
				//读索引在前或者相同 情况 2
				Out = new byte[InBytes];
				OutIdx = 0;

				// For example, size 8 with read at 6 and 4 bytes wanted copies 2 bytes from
				// positions 6 and 7, then 2 from positions 0 and 1, into the new array.
				int A = size - mr;
				int B = InBytes - A;

				Buffer.BlockCopy(mBuff, mr, Out, 0, A);
				Buffer.BlockCopy(mBuff, 0, Out, A, B);
			}
		}
		return true;
	}

	public void WriteMove(int step)
	{
		writeIndex += step;
	}

	/*readIndex 是真正指向数据的起始位置的，step是Population长度，这样的话，当前数据就是删除了*/
	public void ReadMove(int step)
	{
		readIndex += step;
	}

	public string GetRingInfo()
	{
		int outbytes = 0, outidx = writeIndex % size;
		// Skipped when the ring is full because GetFreeMem would block; free space is then
		// reported as 0.
		if (!IsFull())
			GetFreeMem(ref outbytes, ref outidx);
		return string.Format("Buff free is {0}, index is {1}, writeIndex {2}, readIndex {3}", outbytes, outidx, writeIndex, readIndex);
	}
}
