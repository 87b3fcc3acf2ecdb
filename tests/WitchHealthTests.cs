using System.Linq;
using StandIns;
using UnityEngine;
using Xunit;
using static WitchMovementTests;

/// <summary>J20: the witch hurt by "BulletHit" triggers, healed, killed and respawned, drowned; rumble; hiding triggers.</summary>
public class WitchHealthTests {
	static int HeartsShown(WitchHealth h) => h.Hearts.Count(x => x.activeSelf);

	[Fact]
	public void HurtHealDieAndRespawn() {
		World();
		WitchMovement w = Witch(new Vector3(0, 0.5f, 0));
		var life = w.GetComponent<WitchHealth>();
		var hp = w.GetComponent<Health>();
		Rewired.Joystick pad = Host.AttachJoystick();
		GameControl.control.goodVibrations = 0.25f; // rumble set to 5 of 20 in the settings
		Run(0.2f, w);
		Assert.Equal(3f, hp.HitPoints);
		Assert.Equal(13, HeartsShown(life));

		var spikes = new GameObject("Spikes").AddComponent<HurtOnTrigger>();
		spikes.transform.position = new Vector3(2, 0.5f, 0);
		Host.Trigger(spikes.gameObject, w.GetComponent<Collider>());
		Run(0.02f, w);
		Assert.Equal(1.5f, hp.HitPoints);
		Assert.Equal(7, HeartsShown(life));
		Assert.True(w.Rb.velocity.x < -5f, "knocked away: " + w.Rb.velocity);
		Assert.NotNull(GameObject.Find("HurtFX(Clone)"));
		Assert.Equal(0.25f * (1 + 2 * 0.69f), pad.GetVibration(0), 4);
		Run(0.3f, w);
		Assert.Equal(0f, pad.GetVibration(0));

		hp.RecieveHealing(0.5f); // as her Grass spell heals her
		Run(0.02f, w);
		Assert.Equal(9, HeartsShown(life));
		Assert.NotNull(GameObject.Find("HealingFX(Clone)"));

		Host.Trigger(spikes.gameObject, w.GetComponent<Collider>());
		Run(0.4f, w);
		Assert.Equal(0.5f, hp.HitPoints);
		Assert.True(life.WarningSound.enabled);
		Host.Trigger(spikes.gameObject, w.GetComponent<Collider>());
		Run(0.02f, w);
		Assert.True(life.Dead);
		Assert.True(hp.HitPoints < 0f);
		Assert.NotNull(GameObject.Find("DeadFX(Clone)"));
		Run(3.9f, w);
		Assert.True(life.Dead);
		Run(0.2f, w);
		Assert.False(life.Dead);
		Assert.Equal(3f, hp.HitPoints);
		Assert.Equal(new Vector3(0, 0.5f, 0), w.transform.position);
		Assert.Equal(13, HeartsShown(life));
	}

	[Fact]
	public void SparedOnceThenDrownsAndHidesInside() {
		World();
		WitchMovement w = Witch(new Vector3(0, 0.5f, 0));
		var life = w.GetComponent<WitchHealth>();
		var hp = w.GetComponent<Health>();
		Run(0.2f, w);

		// Two hits inside NoHurtTime count once; a lethal hit while not warned leaves her at 0.
		var blast = new GameObject("Blast").AddComponent<HurtOnTrigger>();
		blast.Damage = 5f;
		Host.Trigger(blast.gameObject, w.GetComponent<Collider>());
		Host.Trigger(blast.gameObject, w.GetComponent<Collider>());
		Run(0.02f, w);
		Assert.Equal(0f, hp.HitPoints);
		Assert.False(life.Dead);
		Assert.Equal(1, HeartsShown(life));

		// Under y -20.5 she drowns after 0.25 s, and respawns at her start twice as fast below y -2.
		hp.Reset();
		Run(0.02f, w);
		w.transform.position = new Vector3(0, -25f, 0);
		Run(0.2f, w);
		Assert.False(life.Dead);
		Run(0.1f, w);
		Assert.True(life.Dead);
		Run(2.1f, w);
		Assert.False(life.Dead);
		Assert.Equal(new Vector3(0, 0.5f, 0), w.transform.position);

		// A DisableOnTrigger hides its object while she is inside, not for another witch.
		var roof = new GameObject("Roof");
		var zone = new GameObject("Zone").AddComponent<DisableOnTrigger>();
		zone.DisableThis = roof;
		WitchMovement other = Witch(new Vector3(5, 0.5f, 0), false);
		Run(0.02f, w, other);
		Host.Trigger(zone.gameObject, other.GetComponent<Collider>());
		Assert.True(roof.activeSelf);
		Host.Trigger(zone.gameObject, w.GetComponent<Collider>());
		Assert.False(roof.activeSelf);
		Host.Trigger(zone.gameObject, w.GetComponent<Collider>(), "OnTriggerExit");
		Assert.True(roof.activeSelf);
	}
}
