using Unity.Netcode;
using UnityEngine;

public class Health : NetworkBehaviour
{
    [SerializeField] private int maxHealth = 100;
    [SerializeField] private Renderer body;
    public NetworkVariable<int> health = new NetworkVariable<int>(100);
    public NetworkVariable<int> teamID = new NetworkVariable<int>(-1);

    // Stores the team index (-1 without teams) and tints the body with the team's colour.
    public void SetPlayerTeam(Vector3 color, int index)
    {
        teamID.Value = index;
        body.material.color = new Color(color.x, color.y, color.z, 1);
    }

    [ServerRpc(RequireOwnership = false)]
    public void TakeDamage_ServerRpc(ulong attackerId, Vector3 point, int damage)
    {
        health.Value -= damage;
        Debug.Log("Player " + OwnerClientId + " hit by " + attackerId + " at " + point + ", health " + health.Value);
        if (health.Value > 0) return;

        // At zero the player comes back at a spawn point with full health.
        Transform[] spawns = GameManager.singleton.spawns;
        transform.position = spawns[Random.Range(0, spawns.Length)].position;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        health.Value = maxHealth;
    }
}
