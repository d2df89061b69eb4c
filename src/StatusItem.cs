using UnityEngine;

/// <summary>
/// Pairs a StatusTypeIcon with a ShowStatusUI reference and has no behaviour of its own.
/// </summary>
public class StatusItem  
{
	public StatusTypeIcon data;
	public ShowStatusUI handle;
}
