/*
 * Level, name, icon and background object of one formation entry.
 */
using UnityEngine;

public class FormationSelect : MonoBehaviour {

    public UILabel level;
    public UILabel formationName;
    public UITexture icon;
    public GameObject back;
}
