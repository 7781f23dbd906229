/*
 * Gives events and scripts simple setters for this object's SpriteRenderer. They set alpha or a
 * fixed colour, or tween alpha with DOTween using the Inspector fade settings. Each fade kills the
 * previous one, so only one alpha tween runs at a time.
 */
using UnityEngine;
using DG.Tweening;

public class SpriteRendererExtensions : MonoBehaviour
{
    // Alpha
    private Tweener fade_tweener;

    [Header("Fade Settings")]
    public float fade_duration;
    [Space(5)]
    public int fade_loops = 1;
    public float fade_delay;
    public Ease fade_easeType;
    public LoopType fade_loopType;

    [Space(5)]
    public Color registeredColor;
    

    // Internal
    [Header("Dependencies")]
    private SpriteRenderer self_SP;
    



    private void Awake()
    {
        self_SP = GetComponent<SpriteRenderer>();
    }


    public void SetAlpha(float alpha)
    {
        // Fetches the renderer itself in case this runs before Awake; the other methods rely on
        // Awake having set it.
        if (!self_SP) self_SP = GetComponent<SpriteRenderer>();
        self_SP.color = new Color(self_SP.color.r, self_SP.color.g, self_SP.color.b, alpha);
    }

    public void SetColor_registeredColor()
    {
        self_SP.color = registeredColor;
    }

    public void SetColor_red()
    {
        self_SP.color = Color.red;
    }
    public void SetColor_black()
    {
        self_SP.color = Color.black;
    }


    public void FadeToAlpha(float destinationAlpha)
    {
        if (fade_tweener != null) fade_tweener.Kill();
        // With fade_loops 1 the fade runs once. With 2 and a Yoyo loop type it reaches
        // destinationAlpha and returns to the starting alpha.
        fade_tweener = self_SP.DOFade(destinationAlpha, fade_duration).SetEase(fade_easeType).SetLoops(fade_loops, fade_loopType).SetDelay(fade_delay);
    }
    public void FadeToAlpha_withoutDelay(float destinationAlpha)
    {
        if (fade_tweener != null) fade_tweener.Kill();
        // Starts at once and ignores fade_delay; otherwise it matches FadeToAlpha.
        fade_tweener = self_SP.DOFade(destinationAlpha, fade_duration).SetEase(fade_easeType).SetLoops(fade_loops, fade_loopType);
    }
}
