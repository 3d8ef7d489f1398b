/*
 * Singleton that owns the figure currently on screen. It creates figures, forwards damage shakes
 * to them, and runs their disappear animations. While an animation runs, the panel drops its
 * references at once, so later calls see no target. It reports completion through a callback and
 * destroys the old object afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EnemyFigurePanel : Singleton<EnemyFigurePanel> {

	public static new EnemyFigurePanel Instance { get { return mInstance; } set { mInstance = value; } }

	[Header("Target")]
	public GameObject Target;
	public EnemyFigure TargetFigure;

	[Header("Prefab")]
	public GameObject EnemyFigurePrefab;

	public void SetNewImage(EnemyMaster master, bool IsElite) {
		Target = GOHelper.AddLoadedUI(EnemyFigurePrefab, transform);
		TargetFigure = Target.GetComponent<EnemyFigure>();
		TargetFigure.SetImage(master, IsElite);
	}

	public void ShakeForDamage() {
		// Shakes arriving with no figure, including during a disappear, are ignored.
		if (TargetFigure == null) {
			return;
		}
		TargetFigure.ShakeDamage();
	}

	public void Disappear(UnityAction<bool> OnEnd) {
		if (TargetFigure == null) {
			// With nothing to remove, the callback still gets true, so callers always continue.
			AsyncManager.RunBoolReturn(OnEnd, true);
			return;
		}
		TargetFigure.Disappear();

		// References are cleared now, so a figure created before the fade ends is not affected.
		// Completion is reported after the 0.6 s fade, and the old object is destroyed 2 s after
		// that.
		GameObject oldTarget = Target;
		Target = null;
		TargetFigure = null;

		AsyncManager.AddDelayedAction(0.6f, () => {
			AsyncManager.RunBoolReturn(OnEnd, true);
			AsyncManager.AddDelayedAction(2.0f, () => {
				Destroy(oldTarget);
			});
		});
	}

	public void DisappearBoss(UnityAction<bool> OnEnd) {
		if (TargetFigure == null) {
			AsyncManager.RunBoolReturn(OnEnd, true);
			return;
		}
		TargetFigure.DisappearBoss();

		GameObject oldTarget = Target;
		Target = null;
		TargetFigure = null;

		// Waits 1.2 s to cover the longer boss fade before reporting completion.
		AsyncManager.AddDelayedAction(1.2f, () => {
			AsyncManager.RunBoolReturn(OnEnd, true);
			AsyncManager.AddDelayedAction(2.0f, () => {
				Destroy(oldTarget);
			});
		});
	}

	void Update() {

	}
}
