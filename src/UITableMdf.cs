/*
 * Declares UITableMdf as a UITable subclass that adds no members of its own.
 */
using UnityEngine;

public class UITableMdf : UITable
{
}
