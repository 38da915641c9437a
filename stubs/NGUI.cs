// Stand-in for NGUI, the UI library: a label, a sprite with its alpha, an alpha tween and the
// one helper the game calls. It draws nothing.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
}

public class UISprite : MonoBehaviour
{
    public float alpha = 1f;
}

/// <summary>Once played forward, takes the sprite on its object from one alpha to another.</summary>
public class TweenAlpha : MonoBehaviour
{
    public float from = 0f, to = 1f, duration = 1f;
    float m_factor = -1f;

    public void PlayForward() => m_factor = 0f;

    void Update()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (m_factor >= 0f && sprite != null)
        {
            m_factor = Mathf.Clamp01(m_factor + Time.deltaTime / duration);
            sprite.alpha = Mathf.Lerp(from, to, m_factor);
        }
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) => go.SetActive(state);
}
