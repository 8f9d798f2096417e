/*
 * Pooled projectile that flies to the current yeti and lowers its health when it lands. Play
 * scales and moves it with a DOTween sequence; on completion it returns itself to the pool,
 * decrements the health if it is above zero and spawns a hit particle at the target.
 */
using UnityEngine;
using DG.Tweening;
using PriveLio;

public class YetiAttackBall : BMRecycler
{
    public Sprite[] sprites;
    private SpriteRenderer spriteRenderer;
    
    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Play(Vector3 scale, int index)
    {
        // With no yeti present, nothing is tweened and the ball is not returned to the pool here.
        if (Yeti.Current == null)
            return;

        transform.localScale = scale;
        
        // Pushes the ball 20 units lower in local z before the flight.
        transform.SetLocalPositionZ(transform.localPosition.z - 20f);

        var targetPos = Yeti.Current.transform.position;
        targetPos.z--;

        var sequence = DOTween.Sequence();
        // The scale pulses to 1.5 times over 0.2 seconds and back over 0.3, while the move,
        // inserted at time 0, runs in parallel for the same 0.5 seconds.
        sequence.Append(transform.DOScale(scale * 1.5f, 0.2f).SetEase(Ease.OutQuad));
        sequence.Append(transform.DOScale(scale, 0.3f).SetEase(Ease.OutQuad));
        sequence.Insert(0f, transform.DOMove(targetPos, 0.5f).SetEase(Ease.InQuad));
        sequence.OnComplete(() =>
        {
            if (JMFUtils.GM.YetiHealth > 0)
                JMFUtils.GM.YetiHealth--;

            BMPool.Abandon(gameObject);

            var item = BMPool.GetItem<ParticlePlayer>("AttackParticle", JMFUtils.GM.transform);
            item.transform.position = targetPos;
            item.transform.Translate(0f, -0.7f, 0f);
            item.Play();
        });
    }

    public bool IsContainsMission(YETI_ATTACK_BLOCK_TYPE aType)
    {
        int index = (int)aType;

        if (JMFUtils.GM.CurrentLevel.yetiAttackBlocks[index])
            return true;

        return false;
    }
    
    public void SetSprite(Sprite _sprite)
    {
        spriteRenderer.sprite = _sprite;
    }
}
