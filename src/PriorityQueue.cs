/*
 * Binary min-heap in an array: the element the comparer ranks lowest sits at index 0 and is read
 * via Top. Push sifts a value up from the end; Pop pulls the smaller child up along one path to a
 * leaf, then re-pushes every element stored after that leaf. Clear only resets the count.
 */
using System;
using System.Runtime.CompilerServices;

public class PriorityQueue<T>
{
	const int DefaultCapacity = 16;
	
	Comparison<T> comparer;
	int count;
	T[] heap;
	
	// external functions
	
	public PriorityQueue(int capacity, Comparison<T> comparer)
	{
		this.heap = new T[capacity > 0 ? capacity : DefaultCapacity];
		this.count = 0;
		this.comparer = comparer;
	}
	
	public void Pop()
	{
		// A single element is removed by just shrinking the count.
		if (this.count <= 1)
		{
			--this.count;
			return;
		}

		int parent = 0;
		int left = LeftChild(parent);

		while (left < this.count)
		{
			int right = RightFromLeft(left);
			// Picks the child the comparer ranks lower; on a tie the left child is taken.
			int swap = ((right < this.count) && (this.comparer(this.heap[right], this.heap[left]) < 0)) ? right : left;

			this.heap[parent] = this.heap[swap];
			parent = swap;
			left = LeftChild(parent);
		}

		// Example: [1,3,2,5,4] pulls 2 up, leaving the hole at index 2; count becomes 2, then 5
		// and 4 are re-pushed, giving [2,3,5,4].
		int nbCount = this.count;
		this.count = parent++;

		for(; parent < nbCount; parent++)
			Push(this.heap[parent]);
	}
	
	public int Push(T value)
	{
		// Doubles the array when full, so pushes stay amortized constant time.
		if (this.count >= this.heap.Length)
			Array.Resize(ref this.heap, this.Count * 2);

		int child = this.count;

		while (child > 0)
		{
			int parent = Parent(child);

			// Stops on equal values, so a new element stays below earlier equal ones.
			if (this.comparer(value, heap[parent]) >= 0) // lower
				break;

			this.heap[child] = this.heap[parent];
			child = parent;
		}

		this.heap[child] = value;
		++this.count;

		return child;
	}

	/// <summary>
	/// Reads a raw array slot with no check against count.
	/// </summary>
	public T GetAt(int index)
	{
		return this.heap[index];
	}
	
	public void Clear()
	{
		this.count = 0;
	}
	
	public int Count
	{
		get { return this.count; }
	}
	
	public T Top
	{
		get
		{
			if (this.count > 0)
				return this.heap[0];

			throw new InvalidOperationException("Priority Queue is Empty");
		}
	}

	// helper functions

	int LeftChild(int i)
	{
		return i * 2 + 1;
	}

	int Parent(int i)
	{
		return (i - 1) / 2;
	}

	int RightFromLeft(int i)
	{
		// return Right(Left(i))
		return i + 1;
	}
}
