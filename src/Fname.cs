/*
 * Rank, name and level labels of one world-ranking row, filled by FameUI.LoadWorldFame.
 */
using UnityEngine;

public class Fname : MonoBehaviour {

    public UILabel rank;
    public UILabel playerName;
    public UILabel level;
}
