/*
 * Static helper that spawns a FloatInfo label from the UI pool, parents it under a cached panel,
 * and configures it by InfoType before calling OnInit. Types differ in colour, gradient, start and
 * target size, spread, height, and timing. Any type with no case, such as an unlisted value,
 * leaves the label without OnInit, so its Update stays idle.
 */
using UnityEngine;

public class FloatInfoUIController
{ 
	/// <summary>
	/// Found by path on first use and reused afterwards.
	/// </summary>
	private static GameObject _panel = null;
	
    public enum InfoType
    {
        CRIDAMAGE_INFO = 0,
        DAMAGE_INFO,
        PLAYERDAMAGE_INFO,
        HEALING_INFO,
        MONEY_INFO,
        BUFF_INFO,
        DEBUFF_INFO
    }

    public static void ShowInfo(string infoText, float modelH, Vector3 pos, InfoType infotype)
    {
		if(null == _panel)
		{
			_panel = GameObject.Find("NGUIRoot/Camera1/Programmer/Center/Panel");
		}
        GameObject target = UIManager.SpawnUI("InGame/FloatInfo");
        if (target != null)
        {
            // Position and scale are reset after parenting, so the label starts at the panel's
            // origin.
            target.transform.parent = _panel.transform;
            target.transform.localPosition = Vector3.zero;
            target.transform.localScale = Vector3.one;
            FloatInfoUI dam = target.GetComponent <FloatInfoUI>();
            dam.InfoText = infoText;
            // Raises the anchor by modelH - 1; for example, modelH 2 lifts it one unit.
            pos.y += modelH - 1;

            switch (infotype)
            {
                // Plain damage is white with a peach gradient, grows from 0.01 to 1.5 in 0.3 s,
                // rises 190 units with ±50 of sideways scatter, and lives 0.6 s.
                case InfoType.DAMAGE_INFO:
                    dam.PosOffset = new Vector3(0, 40, 0);
                    dam.RandomPosRange = new Vector3(100, 0, 0);
                    dam.FixPos = new Vector3(0, 150, 0);
                    dam.PosOffsetTime = 0.5f;
                    dam.StartScenePos = pos;
                    dam.InfoColor = Color.white;
                    dam.StartSize = 0.01f;
                    dam.TargetSize = 1.5f;
                    dam.Label.fontSize = 100;
                    dam.SizeOffsetTime = 0.3f;
                    dam.FadeOutTime = 0.2f;
                    dam.DisplayTime = 0.3f;
                    dam.FadeInTime = 0.1f;
                    dam.Label.applyGradient = true;
                    dam.Label.gradientTop = Color.white;
                    dam.Label.gradientBottom = new Color(1f, 200f / 255f, 125f / 255f, 1f);
                    // OnInit must come after every setting because it derives its per-second rates
                    // from them.
                    dam.OnInit();
                    break;
                // A critical hit uses the same motion, but grows larger (0.016 to 2.4) with a
                // yellow-to-red gradient.
                case InfoType.CRIDAMAGE_INFO:
                    dam.PosOffset = new Vector3(0, 40, 0);
                    dam.RandomPosRange = new Vector3(100, 0, 0);
                    dam.FixPos = new Vector3(0, 150, 0);
                    dam.PosOffsetTime = 0.5f;
                    dam.StartScenePos = pos;
                    dam.InfoColor = Color.white;
                    dam.StartSize = 0.016f;
                    dam.TargetSize = 2.4f;
                    dam.Label.fontSize = 100;
                    dam.SizeOffsetTime = 0.3f;
                    dam.FadeOutTime = 0.2f;
                    dam.DisplayTime = 0.3f;
                    dam.FadeInTime = 0.1f;
                    dam.Label.applyGradient = true;
                    dam.Label.gradientTop = new Color(255 / 255f, 206 / 255f, 0f, 1f);
                    dam.Label.gradientBottom = new Color(218 / 255f, 24 / 255f, 24 / 255f, 1f);
                    dam.OnInit();
                    break;
                // Player damage is solid red; the gradient is switched off explicitly because a
                // pooled label may keep it from an earlier use.
                case InfoType.PLAYERDAMAGE_INFO:
                    dam.PosOffset = new Vector3(0, 40, 0);
                    dam.RandomPosRange = new Vector3(100, 0, 0);
                    dam.FixPos = new Vector3(0, 150, 0);
                    dam.PosOffsetTime = 0.5f;
                    dam.StartScenePos = pos;
                    dam.InfoColor = new Color(1f, 0, 0, 1f);
                    dam.StartSize = 0.01f;
                    dam.TargetSize = 1.5f;
                    dam.Label.fontSize = 100;
                    dam.SizeOffsetTime = 0.3f;
                    dam.FadeOutTime = 0.2f;
                    dam.DisplayTime = 0.3f;
                    dam.FadeInTime = 0.1f;
                    dam.Label.applyGradient = false;
                    dam.OnInit();
                    break;
                // Healing is green, with a narrow ±2.5 scatter, a lower fixed rise of 100, and a
                // longer hold and fade, for a life of 0.9 s.
                case InfoType.HEALING_INFO:
                    dam.PosOffset = new Vector3(0, 40, 0);
                    dam.RandomPosRange = new Vector3(5, 0, 0);
                    dam.FixPos = new Vector3(0, 100, 0);
                    dam.PosOffsetTime = 0.5f;
                    dam.StartScenePos = pos;
                    dam.InfoColor = new Color(0, 1f, 0, 1f);
                    dam.StartSize = 0.01f;
                    dam.TargetSize = 1.5f;
                    dam.Label.fontSize = 100;
                    dam.SizeOffsetTime = 0.3f;
                    dam.FadeOutTime = 0.4f;
                    dam.DisplayTime = 0.4f;
                    dam.FadeInTime = 0.1f;
                    dam.Label.applyGradient = false;
                    dam.OnInit();
                    break;	
				// Money is pale yellow with a smaller font of 67. It rises 250 in total, grows in
				// 0.2 s, and lives 0.9 s.
				case InfoType.MONEY_INFO:
                    dam.PosOffset = new Vector3(0, 100, 0);
                    dam.RandomPosRange = new Vector3(25, 0, 0);
                    dam.FixPos = new Vector3(0, 150, 0);
                    dam.PosOffsetTime = 0.5f;
                    dam.StartScenePos = pos;
                    dam.InfoColor = new Color(1f, 1f, 0.2f, 1f);
                    dam.StartSize = 0.01f;
                    dam.TargetSize = 1.5f;
					dam.SizeOffsetTime = 0.2f;
						dam.Label.fontSize = 67;
                    dam.FadeOutTime = 0.3f;
                    dam.DisplayTime = 0.5f;
                    dam.FadeInTime = 0.1f;
                    dam.Label.applyGradient = false;
                    dam.OnInit();
                    break;
                // Buff and debuff differ only in colour (red or blue); both have no sideways
                // scatter and the highest fixed rise of 250.
                case InfoType.BUFF_INFO:
                    dam.PosOffset = new Vector3(0, 40, 0);
                    dam.RandomPosRange = new Vector3(0, 0, 0);
                    dam.FixPos = new Vector3(0, 250, 0);
                    dam.PosOffsetTime = 0.5f;
                    dam.StartScenePos = pos;
                    dam.InfoColor = new Color(1f, 0, 0, 1f);
                    dam.StartSize = 0.01f;
                    dam.TargetSize = 1.5f;
                    dam.Label.fontSize = 100;
                    dam.SizeOffsetTime = 0.3f;
                    dam.FadeOutTime = 0.4f;
                    dam.DisplayTime = 0.4f;
                    dam.FadeInTime = 0.1f;
                    dam.Label.applyGradient = false;
                    dam.OnInit();
                    break;
                case InfoType.DEBUFF_INFO:
                    dam.PosOffset = new Vector3(0, 40, 0);
                    dam.RandomPosRange = new Vector3(0, 0, 0);
                    dam.FixPos = new Vector3(0, 250, 0);
                    dam.PosOffsetTime = 0.5f;
                    dam.StartScenePos = pos;
                    dam.InfoColor = new Color(0, 0, 1f, 1f);
                    dam.StartSize = 0.01f;
                    dam.TargetSize = 1.5f;
                    dam.Label.fontSize = 100;
                    dam.SizeOffsetTime = 0.3f;
                    dam.FadeOutTime = 0.4f;
                    dam.DisplayTime = 0.4f;
                    dam.FadeInTime = 0.1f;
                    dam.Label.applyGradient = false;
                    dam.OnInit();
                    break;
            	default:
                    break;
            }
        }
    }
}
