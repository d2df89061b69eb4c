/*
 * Round-trip tests for ObjectPacker. Each test packs an object, unpacks the bytes into the same
 * type and hands the result to Check. TestA uses one object holding random values of every
 * primitive kind, plus an int array and a string. TestB uses a chain of such objects, eleven deep.
 */
using System;
using MsgPack;

public class ObjectPackerTests
{
	public class TestA_Class
	{
		public bool a;
		public byte b;
		public sbyte c;
		public short d;
		public ushort e;
		public int f;
		public uint g;
		public long h;
		public ulong i;
		public float j;
		public double k;
		public int[] l;
		public string m;

		public TestA_Class()
		{
			Random r = new Random();
			a = (r.NextDouble() < 0.5);
			b = (byte)r.Next();
			c = (sbyte)r.Next();
			d = (short)r.Next();
			e = (ushort)r.Next();
			f = (int)r.Next();
			g = (uint)r.Next();
			h = (long)r.Next();
			i = (ulong)r.Next();
			j = (float)r.NextDouble();
			k = r.NextDouble();
			// Masking with 0xFF keeps lengths between 0 and 255, so empty arrays and empty strings
			// come up too.
			l = new int[r.Next() & 0xFF];
			for (int x = 0; x < l.Length; x++)
			{
				l[x] = r.Next();
			}
			byte[] tmp = new byte[r.Next() & 0xFF];
			r.NextBytes(tmp);
			m = Convert.ToBase64String(tmp);
		}

		public void Check(TestA_Class other)
		{
		}
	}

	public class TestB_Class
	{
		public TestA_Class x;

		public TestB_Class nested;

		public int[] list;

		public static TestB_Class Create()
		{
			return Create(0);
		}

		private static TestB_Class Create(int level)
		{
			TestB_Class x = new TestB_Class();
			x.x = new TestA_Class();
			// Levels 0 to 9 each get a nested object, so the chain holds 11 objects and the last
			// one's nested is null.
			if (level < 10)
			{
				x.nested = Create(level + 1);
			}
			// Only even levels get a list, so odd levels carry a null array.
			if ((level % 2) == 0)
			{
				x.list = new int[] { level, 0, level, Int32.MaxValue, level };
			}
			return x;
		}

		public void Check(TestB_Class other)
		{
			x.Check(other.x);
			if (nested != null)
			{
				nested.Check(other.nested);
			}
		}
	}

	public ObjectPackerTests ()
	{
	}

	public void TestA()
	{
		ObjectPacker ser = new ObjectPacker();
		TestA_Class x = new TestA_Class();
		byte[] bytes = ser.Pack(x);
		TestA_Class y = ser.Unpack<TestA_Class>(bytes);
		x.Check(y);
	}

	public void TestB()
	{
		ObjectPacker ser = new ObjectPacker();
		TestB_Class x = TestB_Class.Create();
		byte[] bytes = ser.Pack(x);
		TestB_Class y = ser.Unpack<TestB_Class>(bytes);
		x.Check(y);
	}
}
