/*
 * Runs one tic-tac-toe board cell: it holds a SquareState, shows the matching sprite from the
 * grid's property table, and plays DOTween scale and fade feedback. UpdateSpriteTo commits a
 * state; for a non-empty state it also takes the cell out of the grid's empty-square list and runs
 * the given callback. The touch methods show a half-faded preview and undo it. The AI methods
 * change only squareState, leaving the sprite and the empty list alone, so a search can try a move
 * and then reset it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Square : MonoBehaviour
{
    public delegate void OnSquareLock();
    /// <summary>
    /// A static field, so every square shares it, and each UpdateSpriteTo call overwrites it with
    /// its own callback.
    /// </summary>
    public static OnSquareLock OnSquareLocked;

    SpriteRenderer sprite;

    Grid grid;
    GameManagerTTT gtm;

    public SquareState squareState;
    [HideInInspector]
    public float AIEvaluation;

    Coroutine locking;

    [HideInInspector]
    public int Index;

    Vector3 localScale;

    void Awake()
    {
        gtm = FindObjectOfType<GameManagerTTT>();
        // This needs a GameManagerTTT in the scene with grid already set, because the next lines
        // read grid through UpdateSpriteTo.
        grid = gtm.grid;
        sprite = GetComponent<SpriteRenderer>();
        UpdateSpriteTo(SquareState.empaty, null);

    }

    public void UpdateSpriteTo(SquareState _SqState, OnSquareLock callback, bool ShowAnimation = false){

        OnSquareLocked = callback;
        squareState = _SqState;
        // The sprite is picked by the enum's byte value, so the order of sqaureProperty must match
        // the order of SquareState.
        sprite.sprite = grid.sqaureProperty[(byte)_SqState].squarSprite;
        
        // Going back to empty only swaps the sprite; the square is not added back to
        // arrEmpatySquare here.
        if(squareState == SquareState.empaty){
            return ;
        }

        if (grid.arrEmpatySquare.Contains(this))
            grid.arrEmpatySquare.Remove(this);

        // The callback runs after the cell leaves the empty list, so it sees the updated list.
        if(OnSquareLocked != null)
            OnSquareLocked();
        
        if(ShowAnimation){
            // This also kills the touch-down scale tween, because that tween was tagged with the
            // sprite as its target.
            sprite.DOKill();
            sprite.transform.DOScale(0.8f, 0.1F).OnComplete(()=>
            {
            
            sprite.DOFade(1f, 0.1f);
            
            sprite.transform.DOScale(localScale, 0.3f).SetEase(Ease.OutBack);
            
            });
        }
        
    }


    /// <summary>
    /// This will be called when test player touches the screen when it is his turn
    /// </summary>
    /// <param name="_SqState"></param>
    public void TouchDownAnimation(SquareState _SqState) {

        sprite.sprite = grid.sqaureProperty[(byte)_SqState].squarSprite;

        // SetTarget(sprite) lets sprite.DOKill in TouchDropAnimation and UpdateSpriteTo stop both
        // tweens, including the one on the transform.
        sprite.DOFade(0.5f, 0f).SetTarget(sprite);
        sprite.transform.DOScale(Vector3.one * 0.8f, 0.3f).SetTarget(sprite);

    }

    /// <summary>
    /// This will be called when test player Left the touch point without touching any square
    /// </summary>
    public void TouchDropAnimation()
    {
        sprite.DOKill();

        // squareState is left unchanged, since the touch only previewed a move.
        sprite.sprite = grid.sqaureProperty[(byte)SquareState.empaty].squarSprite;
        sprite.DOFade(1f, 0.1f);
        sprite.transform.DOScale(localScale, 0.1f);
    }

    public void UpdateSpriteToForAIcalucation(SquareState _SqState)
    {
        squareState = _SqState;
    }

    public void ResetSpriteToForAIcalucation()
    {
        squareState = SquareState.empaty;
    }

    public void SetSpriteFade(float fade, float time, float delay)
    {
        sprite.DOFade(fade, time).SetDelay(delay);
    }

    public void SetLocalScale(Vector3 scale)
    {
        // UpdateSpriteTo and TouchDropAnimation return the cell to this stored scale after their
        // shrink tweens.
        localScale = scale;
        transform.localScale = localScale;
    }
}
