/*
 * One calendar cell: day-number label and signed-in marker sprite.
 */
using UnityEngine;
public class SingleDateItem : MonoBehaviour
{
    public UILabel date;
    public UISprite signedSymble;
}
