/*
 * Turns one row of string cells into an object by walking the target type's fields recursively in
 * the order GetFields returns them. Each primitive, string or primitive-array field takes one
 * cell; an array of struct elements takes its length from structLens, consumed in order via
 * arrayIndex, which ConfigProcess resets for each row. Empty cells get defaults, and with
 * isCompact empty struct elements are removed. Subclasses supply LoadConfig and call ConfigProcess
 * per row.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

public class Recorder
{

    protected string path = string.Empty;
    protected int configLength = -1;

    private const BindingFlags FieldBindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.SetField; 
    /// <summary>
    /// Lengths for each struct-element array met while reading a row, in reading order; the same
    /// list applies to every row.
    /// </summary>
    protected int[] structLens;
    private int arrayIndex;
    public bool isCompact = false;
  
    private object ReadValue(string str, Type t)
    {
        try
        {
            //数据如果为空，设置一个默认值
            if(str == null || str == string.Empty)
            {
                str = string.Empty;
                if(!t.Equals(typeof(string)))
                {
                    str = "0";
                }
				if(t.IsArray)
				{
					str = string.Empty;
				}
            }
			
            if (t.Equals(typeof(int)))
                return int.Parse(str);

            if (t.Equals(typeof(uint)))
                return uint.Parse(str);

            if (t.Equals(typeof(float)))
                return float.Parse(str, CultureInfo.InvariantCulture);

            if (t.Equals(typeof(long)))
                return long.Parse(str);

            if (t.Equals(typeof(double)))
                return double.Parse(str, CultureInfo.InvariantCulture);

            // Bools are stored as integers: "1" gives true, "0" false, and "true" fails parsing
            // and yields null.
            if (t.Equals(typeof(bool)))
                return Convert.ToBoolean(int.Parse(str));

            if (t.Equals(typeof(string)))
                return str;
			//int[]
			if (t.Equals(typeof(int[])))
			{
				if(str == null || str == string.Empty)
				{
					return null;
				}
				// Example: "1,2,3" gives {1,2,3}.
				var ary = str.Split(new char[]{','});
				int[] array = new int[ary.Length];
                for (int i = 0; i < array.Length; i++)
                {
					array[i] = int.Parse(ary[i]);
				}
				return array;
			}
			
			//float[]
			if (t.Equals(typeof(float[])))
			{
				if(str == null || str == string.Empty)
				{
					return null;
				}
				var ary = str.Split(new char[]{','});
				float[] array = new float[ary.Length];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = float.Parse(ary[i], CultureInfo.InvariantCulture);
				}
				return array;
			}

			//string[]
			if (t.Equals(typeof(string[])))
			{
				// Split never returns an empty array, so an empty cell yields one empty string
				// rather than null.
				var ary = str.Split(new char[]{','});
				if(ary.Length == 0)
				{
					return null;
				}
				else
				{
					return ary;
				}
			}
			
			// Unsupported types log and fall through to return null.
			Debugger.LogError("Unsupport convert Type: " + t.Name);
        }
        catch (FormatException )
        {
            // Only FormatException is caught here; an OverflowException from a too-large number
            // propagates to the caller.
            Debugger.LogError(string.Format("load {0} failed, {1} convert to {2} failed", path, str, t.Name));
        }

        return null;
    }

    /**
     * 配置是树装数据结构
     */
    private object ReadStruct(string[] row, Type t, ref int index)
    {
        if (t.IsPrimitive || t.Equals(typeof(string)))
        {
            // Consumes exactly one cell and advances the shared index.
            return ReadValue(row[index++], t);
        }

        if (t.IsArray)
        {
            Type elementType = t.GetElementType();
            if (elementType.IsPrimitive || elementType.Equals(typeof(string)))
            {
                return ReadValue(row[index++], t);
            }

            // Example: with structLens {5}, the first struct array in a row gets five elements,
            // reading each element's fields in turn.
            int n = structLens[arrayIndex++];
            Array array = Array.CreateInstance(elementType, n);
            for (int i = 0; i < array.Length; i++)
            {
                // An empty first cell marks the element as absent; its cells are skipped and its
                // slot left null.
                if(row[index] != null && row[index] != string.Empty)
                {
                    array.SetValue(ReadStruct(row, elementType, ref index), i);
                }
                else
                {
                    var fields = elementType.GetFields(FieldBindingFlags);
                    // Counts only the element type's direct fields, so the skip matches the
                    // element's width only when each field takes one cell.
                    index += fields.Length;
                    array.SetValue(null, i);
                }
            }
            
            if(isCompact)
            {
                array = SetNotNullValue(array, elementType);
            }
            return array;
        }

        FieldInfo[] infos = t.GetFields(FieldBindingFlags);
        // No constructor or field initializer runs; every field is then set from the row.
        object obj = FormatterServices.GetUninitializedObject(t);
        foreach (FieldInfo info in infos)
        {
            info.SetValue(obj, ReadStruct(row, info.FieldType, ref index));
        }
        return obj;
    }

    //for NpcPos
    private Array SetNotNullValue(Array ary, Type t)
    {
        // Keeps the non-null elements in order, e.g. [a,null,b] becomes [a,b].
        ArrayList list = new ArrayList();
        foreach (var o in ary)
        {
            if(o != null)
            {
                list.Add(o);
            }
        }
        Array array = Array.CreateInstance(t, list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            array.SetValue(list[i], i);
        }
        return array;
    }

    protected object ConfigProcess(string[] row, Type t)
    {
        int index = 0;
        // Resetting both counters makes each row start at its first cell and first structLens
        // entry.
        arrayIndex = 0;

        return ReadStruct(row, t, ref index);
    }

    /// <summary>
    /// The base does nothing; Table overrides this to read a file.
    /// </summary>
    public virtual void LoadConfig(string path)
    {
     
    }
}
