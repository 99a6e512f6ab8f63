/*
 * Sets the mouse cursor texture at start, with its hotspot at the texture's center.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
    [SerializeField]
    Texture2D _cursorTexture;
    void Start()
    {
        Cursor.SetCursor(_cursorTexture, new Vector2(_cursorTexture.width, _cursorTexture.height) * 0.5f, CursorMode.Auto);
    }

    void Update()
    {
        
    }
}
