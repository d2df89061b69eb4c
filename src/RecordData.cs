using System;
using System.Xml.Serialization;

/// <summary>
/// The last battle as saved to Record.xml by RecordCombat.
/// </summary>
[Serializable]
[XmlInclude(typeof(PlayerData))]
[XmlInclude(typeof(MonsterData))]
public class RecordData
{
	public CombatData[] datas;

	public ActorData[] left;

	public ActorData[] rigth;
}
