/*
 * While a player stands in this door's trigger, FixedUpdate drains their mana into a per-door
 * total and raises the sound's pitch and volume. Once the total reaches TeleportingMana, Teleport
 * moves them to a random other door. Leaving the trigger resets the total and stops the effects.
 * Only one player is tracked at a time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
	public class TeleportingDoor : MonoBehaviour
	{
		public ParticleSystem ParticleSystem;
		public AudioClip TeleportingFinished;
		public float TeleportingMana = 5f;
		public float ManaConsumingSpeed = 2f;
		[SerializeField]
		private float m_totalConsumedMana = 0f;

		private AudioSource m_audioSource;
		private PlayerBehaviour m_teleportPlayer = null;

		private void Start()
		{
			m_audioSource = GetComponent<AudioSource>();
		}

		void FixedUpdate()
		{
			if (m_teleportPlayer)
			{
				float fConsumedMana = Time.deltaTime * ManaConsumingSpeed;
				// Takes no more than what is left to reach TeleportingMana or than the player
				// holds, so a player with no mana makes no progress.
				fConsumedMana = Mathf.Min(fConsumedMana, TeleportingMana - m_totalConsumedMana);
				fConsumedMana = Mathf.Min(fConsumedMana, m_teleportPlayer.Mana);
				m_teleportPlayer.Mana -= fConsumedMana;
				m_totalConsumedMana += fConsumedMana;
				// Pitch climbs from 1 to 2; halfway (2.5 of 5) it is 1.5.
				m_audioSource.pitch = 1f + m_totalConsumedMana / TeleportingMana;
				m_audioSource.volume = 0.5f + m_totalConsumedMana / TeleportingMana;
				if (m_totalConsumedMana >= TeleportingMana)
				{
					m_totalConsumedMana = 0f;
					Teleport();
				}
			}
		}

		protected virtual void Teleport()
		{
			List<TeleportingDoor> lTeleportingDoorList = new List<TeleportingDoor>(FindObjectsOfType<TeleportingDoor>());
			// Excluding this door means the integer Random.Range below always picks a different
			// door.
			lTeleportingDoorList.Remove(this);
			var otherDoor = lTeleportingDoorList[Random.Range(0, lTeleportingDoorList.Count)];
			var vOffset = m_teleportPlayer.transform.position - transform.position;
			// Keeps the player's side but scales the offset, so 2 units away here becomes 3 units
			// from the other door.
			m_teleportPlayer.transform.position = otherDoor.transform.position + (vOffset * 1.5f);
			AudioSource.PlayClipAtPoint(TeleportingFinished, otherDoor.transform.position);
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.gameObject.CompareTag("Player") && !m_teleportPlayer)
			{
				PlayerBehaviour player = other.gameObject.GetComponent<PlayerBehaviour>();
				m_teleportPlayer = player;
				m_totalConsumedMana = 0f;
				ParticleSystem.Play();
				m_audioSource.Play();
			}
		}

		private void OnTriggerExit(Collider other)
		{
			PlayerBehaviour player = other.gameObject.GetComponent<PlayerBehaviour>();
			if(player == m_teleportPlayer)
			{
				m_teleportPlayer = null;
				m_totalConsumedMana = 0f;
				ParticleSystem.Stop();
				m_audioSource.Stop();
			}
		}
	}

}
