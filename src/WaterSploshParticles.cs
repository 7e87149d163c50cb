/*
 * Turns splash and ripple emission on and off as its owner enters and leaves water.
 * SpawnActivation picks the owner: the assigned enemy if set, otherwise the character of player
 * playerNum. It then turns emission off and subscribes to the owner's water events, and OnDisable
 * unsubscribes from the same owner. When no enemy is assigned, SpawnActivation must run before
 * OnDisable, because myPlayer is set only there.
 */
using UnityEngine;

public class WaterSploshParticles : MonoBehaviour
{
	public int playerNum;
	
	public EnemyController currentEnemy;
	
	private BasicCharacterController myPlayer;
	
	public ParticleSystem rippleParticles;
	
	public ParticleSystem sploshParticles;
	
	public void SpawnActivation()
	{
		if (this.currentEnemy != null)
		{
			// Emission starts off, so particles appear only once an EnteredWater event fires.
			this.DeactivateParticles();
			this.currentEnemy.EnteredWater += this.ActivateParticles;
			this.currentEnemy.ExitWater += this.DeactivateParticles;
		}
		else
		{
			this.myPlayer = PseudoSingleton<PlayersManager>.instance.playerObjects[this.playerNum].myCharacter;
			this.DeactivateParticles();
			this.myPlayer.EnteredWater += this.ActivateParticles;
			this.myPlayer.ExitWater += this.DeactivateParticles;
		}
	}
	
	private void OnDisable()
	{
		if (this.currentEnemy != null)
		{
			this.currentEnemy.EnteredWater -= this.ActivateParticles;
			this.currentEnemy.ExitWater -= this.DeactivateParticles;
		}
		else
		{
			this.myPlayer.EnteredWater -= this.ActivateParticles;
			this.myPlayer.ExitWater -= this.DeactivateParticles;
		}
	}
	
	public void ActivateParticles()
	{
		// EmissionModule is a struct wrapping the particle system, so setting enabled on this copy
		// still changes the system.
		ParticleSystem.EmissionModule emission = this.sploshParticles.emission;
		emission.enabled = true;
		ParticleSystem.EmissionModule emission2 = this.rippleParticles.emission;
		emission2.enabled = true;
	}
	
	public void DeactivateParticles()
	{
		ParticleSystem.EmissionModule emission = this.sploshParticles.emission;
		emission.enabled = false;
		ParticleSystem.EmissionModule emission2 = this.rippleParticles.emission;
		emission2.enabled = false;
	}
}
