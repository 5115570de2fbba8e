/*
 * When a coin drops below y = -1, it spawns a floating number with its value, pushes it upward
 * with a small sideways tilt from the coin's horizontal velocity, and recycles the coin.
 */
using UnityEngine;

public class CoinController : MonoBehaviour {

	public FloatingNumber floatingNumbers;
	public Color valueColor;
	[HideInInspector]
	public float value = 1f;

	private void Update () {
		if (transform.position.y < -1f) {
			Vector3 floatDir = Vector3.up + 0.2f * Mathf.Clamp(GetComponent<Rigidbody2D>().velocity.x, -0.2f, 0.2f) * Vector3.right;
			FloatingNumber textObject = floatingNumbers.Spawn(transform.position, transform.rotation);
			textObject.transform.SetParent(transform.parent);
			textObject.GetComponent<Rigidbody2D>().AddForce(3f * floatDir, ForceMode2D.Impulse);
			textObject.SetText(GameState.FormatNum(value, true), valueColor, FloatingNumber.TextSize.NORMAL, 2f, 0.5f);
			this.Recycle();
		}
	}

}
