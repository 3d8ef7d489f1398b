/*
 * Shows one enemy image and animates it through iTween value tweens that call back into the
 * methods here by name. SetImage must run first: it sets scale and outline, fades the image in
 * once its texture loads, caches the two frame transforms, then starts the float loop. ShakeDamage
 * and the float loop move those cached frames. Disappear and DisappearBoss darken the image, then
 * fade it out.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyFigure : MonoBehaviour {

	/// <summary>
	/// Values matched against EnemyMaster.FloatType; any other value leaves the figure without a
	/// float animation.
	/// </summary>
	public const string FLOAT_TYPE1 = "flying";
	public const string FLOAT_TYPE2 = "floating";
	public const string FLOAT_TYPE3 = "hopping";

	public GameObject DamageFrame;
	public GameObject FloatFrame;
	public RawImage ImageTarget;

	RectTransform RTDmg;
	/// <summary>
	/// Working copies of the frames' anchored positions. Each tween step writes a new y into them
	/// and assigns them back.
	/// </summary>
	Vector3 DmgPos;

	RectTransform RTFlt;
	Vector3 FltPos;

	public void SetImage(EnemyMaster master, bool IsElite = false) {

		// Bosses and elites are drawn at full size with an outline. Normal enemies are drawn at
		// 0.8 scale without one.
		if (master.IsBoss) {
			ImageTarget.transform.localScale = Vector3.one;
			ImageTarget.GetComponent<Outline>().enabled = true;
		} else if (IsElite) {
			ImageTarget.transform.localScale = Vector3.one;
			ImageTarget.GetComponent<Outline>().enabled = true;
		} else {
			ImageTarget.transform.localScale = Vector3.one * 0.8f;
			ImageTarget.GetComponent<Outline>().enabled = false;
		}

		// The fade-in starts only when the load callback reports true. Alpha and brightness then
		// rise together from 0 to 1 over 0.6 s, ending on an opaque, untinted image.
		StartCoroutine(TextureManager.SetImage(ImageTarget, master.DispImage, new Color(0, 0, 0, 0), (t) => {
			if (t) {
				iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.6f, "easetype", iTween.EaseType.linear, "onupdate", "SetAlpha"));
				iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.6f, "easetype", iTween.EaseType.linear, "onupdate", "SetColor"));
			}
		}));

		// Caching here is required before ShakeDamage or SetFloating, because their tween
		// callbacks use these fields.
		RTDmg = DamageFrame.GetComponent<RectTransform>();
		DmgPos = RTDmg.anchoredPosition;

		RTFlt = FloatFrame.GetComponent<RectTransform>();
		FltPos = RTFlt.anchoredPosition;

		SetFloating(master);
	}

	/// <summary>
	/// Tween callback invoked by name through iTween's "onupdate", so renaming it breaks the fades.
	/// It changes only alpha.
	/// </summary>
	void SetAlpha(float a) {
		ImageTarget.color = new Color(ImageTarget.color.r, ImageTarget.color.g, ImageTarget.color.b, a);
	}

	/// <summary>
	/// Sets r, g and b to the same value, darkening or brightening the image while keeping its
	/// alpha.
	/// </summary>
	void SetColor(float x) {
		ImageTarget.color = new Color(x, x, x, ImageTarget.color.a);
	}

	/// <summary>
	/// The tweened value becomes the y position itself, not an offset from the cached y, so the
	/// shake runs between y 0 and y 30.
	/// </summary>
	void SetDmgPos(float y) {
		DmgPos.y = y;
		RTDmg.anchoredPosition = DmgPos;
	}

	void SetFltPos(float y) {
		FltPos.y = y;
		RTFlt.anchoredPosition = FltPos;
	}

	public void ShakeDamage() {
		// Moves up to 30 over 0.15 s after a 0.3 s delay. It then drops back to 0 over 0.6 s
		// starting at 0.45 s, so the motion ends at 1.05 s.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 30, "time", 0.15f, "delay", 0.3f, "easetype", iTween.EaseType.linear, "onupdate", "SetDmgPos"));
		iTween.ValueTo(gameObject, iTween.Hash("from", 30, "to", 0, "time", 0.6f, "delay", 0.45f, "easetype", iTween.EaseType.linear, "onupdate", "SetDmgPos"));
		// At 1.2 s, after both tweens, the frame is forced back to 0. The null check guards
		// against the object having been destroyed in the meantime.
		AsyncManager.AddDelayedAction(1.2f, () => {
			if (gameObject != null) {
				SetDmgPos(0);
			}
		});
	}

	public void SetFloating(EnemyMaster master) {
		// In low-quality mode, enemies stay still.
		if (GameData.IsLowQuality) {
			return;
		}
		switch (master.FloatType) {
			case FLOAT_TYPE1:
				// All three float types ping-pong y between 0 and 30. Flying uses 1 s legs,
				// floating uses slower 2 s legs, and hopping uses 1 s legs after a 0.3 s delay
				// with an ease-out curve.
				iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 30, "time", 1f, "easetype", iTween.EaseType.easeInOutQuart, "looptype", iTween.LoopType.pingPong, "onupdate", "SetFltPos"));
				break;
			case FLOAT_TYPE2:
				iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 30, "time", 2f, "easetype", iTween.EaseType.easeInOutQuart, "looptype", iTween.LoopType.pingPong, "onupdate", "SetFltPos"));
				break;
			case FLOAT_TYPE3:
				iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 30, "time", 1f, "delay", 0.3f, "easetype", iTween.EaseType.easeOutQuart, "looptype", iTween.LoopType.pingPong, "onupdate", "SetFltPos"));
				break;
		}
	}

	public void Disappear() {
		AudioManager.PlaySE("kill");
		// Darkens to black over 0.3 s, then fades alpha over the next 0.3 s. The 0.6 s total
		// matches the wait in EnemyFigurePanel.Disappear.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.3f, "delay", 0f, "easetype", iTween.EaseType.linear, "onupdate", "SetColor"));
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.3f, "delay", 0.3f, "easetype", iTween.EaseType.linear, "onupdate", "SetAlpha"));
	}

	public void DisappearBoss() {
		AudioManager.PlaySE("bosskill");
		// Same sequence at double length, 1.2 s in total, matching the wait in
		// EnemyFigurePanel.DisappearBoss.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.6f, "delay", 0f, "easetype", iTween.EaseType.linear, "onupdate", "SetColor"));
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.6f, "delay", 0.6f, "easetype", iTween.EaseType.linear, "onupdate", "SetAlpha"));
	}
}
