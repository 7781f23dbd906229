/*
 * At Start, gives this object's SpriteRenderer one random sprite from the list; integer
 * Random.Range excludes Count, so every index is reachable.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class PickRandomSprite : MonoBehaviour {

    SpriteRenderer spriteRenderer;

    public List<Sprite> sprites = new List<Sprite>();

    void Start() {

        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprites[Random.Range(0, sprites.Count)];
    }
}
