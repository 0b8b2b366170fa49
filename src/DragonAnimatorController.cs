/*
 * Switches the active dragon's animation by firing Animator triggers. It skips a trigger when that
 * clip is already playing and does nothing when no dragon is active. PlayRandom, called by
 * GestureControl on a short tap, alternates between starting a random action and returning to
 * Idle.
 */
using UnityEngine;

/// <summary>
/// 龙动画切换控制，制作测试界面时，替代按钮的点击事件
/// </summary>
public class DragonAnimatorController : Single<DragonAnimatorController>
{
    private int _prevAnimIndex;
    private bool _canPlay;

    public void Walk()
    {
        Dragon dragon = Single<GameManager>.get.activeDragon;
        if (dragon != null && !dragon.IsPlaying(Statics.AnimClipName.Walk))
        {
            dragon.SetTrigger(Statics.Trigger.Walk);
        }
    }

    public void Run()
    {
        Dragon dragon = Single<GameManager>.get.activeDragon;
        if (dragon != null && !dragon.IsPlaying(Statics.AnimClipName.Run))
        {
            dragon.SetTrigger(Statics.Trigger.Run);
        }
    }
    
    public void Bite()
    {
        Dragon dragon = Single<GameManager>.get.activeDragon;
        if (dragon != null && !dragon.IsPlaying(Statics.AnimClipName.Bite))
        {
            dragon.SetTrigger(Statics.Trigger.Bite);
        }
    }

    public void Die()
    {
		Dragon dragon = Single<GameManager>.get.activeDragon;
        if (dragon != null && !dragon.IsPlaying(Statics.AnimClipName.Die))
        {
            dragon.SetTrigger(Statics.Trigger.Die);
        }
    }

	public void Idle()
	{
		Dragon dragon = Single<GameManager>.get.activeDragon;
		if(dragon != null && dragon.IsPlaying(Statics.AnimClipName.Idle) == false)
		{
			dragon.SetTrigger(Statics.Trigger.Idle);
		}
	}

    public void PlayRandom()
    {
		Dragon activeDragon = Single<GameManager>.get.activeDragon;
        if (activeDragon == null)
            return;
        // 重置动画播放计数器
        activeDragon.AnimLoopCount = 0;
        
        // _canPlay flips on each call, but an idling dragon forces it true. So a tap on an idle
        // dragon starts an action, while a busy dragon returns to Idle on every second tap.
        _canPlay = !_canPlay;
        
        if (activeDragon.IsPlaying(Statics.AnimClipName.Idle))
            _canPlay = true;

        if (_canPlay)
        {
			if (activeDragon.IsPlaying(Statics.AnimClipName.Idle))
            {
                // A repeat of the previous roll moves to the next index; for example, previous 3
                // and roll 3 gives (3+1)%4 = 0, so the same action never plays twice in a row.
                int rnd = Random.Range(0, 4);
                // 确保两次出现的动画都不一样
                if (rnd == _prevAnimIndex)
                    rnd = (rnd + 1) % 4;
                _prevAnimIndex = rnd;

				switch(rnd)
				{
					case 0:
						Walk();
						break;

					case 1:
						Run();
						break;

					case 2:
						Bite();
						break;

					case 3:
						Die();
						break;
				}
            }
        }
        else
        {
            Idle();
        }
    }
}
