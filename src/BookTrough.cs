/*
 * Plain data holder pairing a UI texture icon with a book id.
 */
using UnityEngine;

public class BookTrough
{
    public UITexture icon;
    public int bookId;
}
