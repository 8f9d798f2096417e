/*
 * Panel that takes its sprite from info.Index. UpdatePanel ignores null info; for Index 0 it also
 * recycles any current yeti and places a new pooled one offset from the PT.PT cell.
 */
using UnityEngine;

public class YetiCave : Panel
{
    private SpriteRenderer spriteRenderer;

    public Sprite[] sprites;

    protected override void Init()
    {
        spriteRenderer = this.GetComponent<SpriteRenderer>();
    }

    public override void UpdatePanel(object _info)
    {
        if (_info == null)
            return;

        var info = _info as CavePanel.Info;

        spriteRenderer.sprite = sprites[info.Index];

        if (info.Index == 0)
        {
            // 예티 초기화
            if (Yeti.Current != null)
                Yeti.Current.Recycle();

            // 위치 설정
            var item = BMPool.GetItem("Yeti", JMFUtils.GM.transform);
            var pos = JMFUtils.GM[PT.PT].Position;
            // Offsets half a cell right, a fifth of a cell down and 10 lower in z; with Size 1
            // that is +0.5 in x and -0.2 in y.
            pos.x += JMFUtils.GM.Size * 0.5f;
            pos.y -= JMFUtils.GM.Size * 0.2f;
            pos.z -= 10f;
            item.transform.position = pos;
        }
    }
}
