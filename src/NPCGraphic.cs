/*
 * Shows a damage strip whose top anchor falls as HP rises from 0 to 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class NPCGraphic : MonoBehaviour
{
    [SerializeField]
    RectTransform _rect;
    public RectTransform Rect => _rect;
    [SerializeField]
    RectTransform _damageRectTransform;

    void Start()
    {
        HPUpdate(10);
    }

    public void HPUpdate(int hp)
    {
        // hp 7 gives val 0.7 and a top anchor of 0.3; the zeroed offsets make the rect follow its
        // anchors.
        float val = hp / 10f;

        _damageRectTransform.anchorMax = new Vector2(_damageRectTransform.anchorMax.x, 1-val);
        _damageRectTransform.anchoredPosition = Vector2.zero;
        _damageRectTransform.sizeDelta = Vector2.zero;
    }

    void Update()
    {
        
    }
}
