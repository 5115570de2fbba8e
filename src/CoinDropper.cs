using UnityEngine;

/// <summary>
/// On the enemy: throws the coins and gem of a kill, which show their value as they fall off
/// the screen.
/// </summary>
public class CoinDropper : MonoBehaviour {

	public CoinController coinPrefab;
	public CoinController gemPrefab;

	public void DropCoins(int groups, long coinsPerGroup, long gems) {
		for (int i = 0; i < groups; i++)
			Drop(coinPrefab, coinsPerGroup);
		if (gems > 0)
			Drop(gemPrefab, gems);
	}

	private void Drop(CoinController prefab, long value) {
		CoinController coin = prefab.Spawn(transform.position, transform.rotation);
		coin.transform.SetParent(GameController.inst.dynamicItems);
		coin.value = value;
		Rigidbody2D body = coin.GetComponent<Rigidbody2D>();
		body.velocity = Vector2.zero;
		body.AddForce(new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(3f, 5f)), ForceMode2D.Impulse);
	}
}
