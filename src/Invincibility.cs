/*
 * Enable makes the object invincible for a while. It turns the collider off and fades the sprite
 * with a flashing ease, and the fade's completion calls Disable, which turns the collider back on
 * and restores full alpha.
 */
using UnityEngine;
using DG.Tweening;

public class Invincibility : MonoBehaviour
{
    public bool invincible;
    public float invincibilty_duration = 3.0f;

    [Header("Tween Settings")]
    public float fadeOut_duration;
    public DG.Tweening.Ease flashingEaseType;
    public float flashTween_force;


    DG.Tweening.Tweener fadingTween;

    [Header("Dependencies")]
    Collider2D selfCollider;
    SpriteRenderer selfSpriteRenderer;
    

    void Start()
    {
        selfCollider = GetComponent<Collider2D>();
        selfSpriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Enable()
    {
        invincible = true;
        selfCollider.enabled = false;
        // A running fade would end the new one early through its Disable.
        fadingTween.Kill();
        // The ease amplitude, which is the flash count for Flash eases, is
        // invincibilty_duration/fadeOut_duration: 3 and 0.5 give 6. flashTween_force is the
        // period.
        fadingTween = selfSpriteRenderer.DOFade(0, invincibilty_duration).SetEase(flashingEaseType, invincibilty_duration/fadeOut_duration, flashTween_force).OnComplete(Disable);
    }
    
    public void Disable()
    {
        invincible = false;
        if(selfCollider)
        {
            selfCollider.enabled = true;
        }

        // Killing the tween leaves alpha wherever the fade stopped, so alpha is reset to 1.
        if(fadingTween != null)
        {
            fadingTween.Kill();
            selfSpriteRenderer.color = new Color(selfSpriteRenderer.color.r,selfSpriteRenderer.color.g,selfSpriteRenderer.color.b,1);
        }
    }

    public void EnablePermanently()
    {
        invincible = true;
        if(selfCollider)
        {
            selfCollider.enabled = false;
        }

        // Killing without completing keeps OnComplete from calling Disable later and ending the
        // permanent state.
        if(fadingTween != null)
        {
            fadingTween.Kill();
            selfSpriteRenderer.color = new Color(selfSpriteRenderer.color.r,selfSpriteRenderer.color.g,selfSpriteRenderer.color.b,1);
        }
    }
}
