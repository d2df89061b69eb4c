/*
 * A Table of AdditionProperty rows; its constructor sets one structLens entry.
 */
using MsgPack;

public class AdditionPropertyTable : Table<AdditionProperty>
{
    public AdditionPropertyTable()
		{
			structLens = new int[1]{17};
		}
}
