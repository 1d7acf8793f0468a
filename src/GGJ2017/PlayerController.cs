/*
 * Drives one networked player on a spherical planet: the local player's mouse steers the body by
 * force toward the point under the cursor, a click jumps along the planet normal, and another asks
 * the server to spawn a missile. Each frame the head and the floating UI are placed along the
 * normal above the body, with the head turned toward the cursor point. Head and body report stuns
 * and landings through callbacks wired in Awake. A stun or a missile hit sets a flag that stops
 * input in FixedUpdate until a coroutine timed in real seconds clears it, and death also hides the
 * meshes and moves the player to a start position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace GGJ2017 {
    public class PlayerController : NetworkBehaviour
    {
        private PlayerBody body;
        private PlayerHead head;
        private Planet planet;
        private PlayerCamera playerCamera;
        private PlayerUI playerUi;
        private ParticleSystemFactory particleSystemFactory;

        /// <summary>
        /// Filled in Awake only when isLocalPlayer is true there; RpcRespawn looks the start
        /// positions up itself if this is still null.
        /// </summary>
        private NetworkStartPosition[] spawnPoints;

        public float JumpCooldown = 0.5f;
        /// <summary>
        /// Fixed-time stamp before which HandleJump ignores clicks; FireCooldownEnds works the same
        /// way for HandleFire.
        /// </summary>
        private float JumpCooldownEnds = 0f;

        public float FireCooldown = 1f;
        private float FireCooldownEnds = 0f;

        public float MissileForce = 1000f;
        public float MoveForce = 300f;
        public float JumpForce = 5000f;

        public float HeadDistanceFromBody = 1.3f;
        public float UiDistanceFromBody = 1.3f;

        public float StunTime = 3f;
        public float RespawnDelay = 3f;

        public float MaxVelocity = 10f;

        private bool dead;
        /// <summary>
        /// Set by a head stun and by Die; while true, FixedUpdate skips movement, jump and fire.
        /// </summary>
        private bool stunned;
        /// <summary>
        /// The running stun recovery, kept so a new stun can stop it and start the wait over.
        /// </summary>
        private Coroutine stunRecovery;

        /// <summary>
        /// Gathered once in Awake from all child meshes, then hidden by Die and shown again by
        /// RpcRespawn.
        /// </summary>
        MeshRenderer[] renderers = null;

        public GameObject DeathAnimationPrefab = null;

        void Awake()
        {
            if (isLocalPlayer) {
                spawnPoints = FindObjectsOfType<NetworkStartPosition>();
            }

            body = GetComponentInChildren<PlayerBody>();
            head = GetComponentInChildren<PlayerHead>();
            playerUi = GetComponentInChildren<PlayerUI>();
            playerCamera = GetComponentInChildren<PlayerCamera>();
            particleSystemFactory = FindObjectOfType<ParticleSystemFactory>();

            planet = FindObjectOfType<Planet>();
            // The head and body call back into this controller on a stun and on landing, so the
            // callbacks are wired here in Awake.
            head.OnStunned = OnHeadStunned;
            body.OnHitGround = OnBodyHitGround;

            // The head sits just above the body, so every head and body collider pair is ignored
            // to keep the two from pushing each other apart.
            DisableSelfCollisions();

            // A prefab set in the Inspector is kept; otherwise the one named Missile is loaded
            // from Resources.
            if (MissilePrefab == null) MissilePrefab = Resources.Load("Missile", typeof(GameObject)) as GameObject;
            if (renderers == null) {
                renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
            }
        }

        void OnBodyHitGround()
        {
            particleSystemFactory.CreateLandingParticles(body.GetPosition(), GetNormal());
        }

        void DisableSelfCollisions()
        {
            Collider[] headColliders = head.gameObject.GetComponentsInChildren<Collider>();
            Collider[] bodyColliders = body.gameObject.GetComponentsInChildren<Collider>();

            foreach (Collider bCollider in bodyColliders) {
                foreach (Collider hCollider in headColliders) {
                    Physics.IgnoreCollision(bCollider, hCollider);
                }
            }
        }

        void Update()
        {
            if (!isLocalPlayer) {
                return;
            }

            PositionHead();
            PositionUI();
        } 

        void FixedUpdate()
        {
            if (!isLocalPlayer) {
                // A remote player's camera is destroyed so only the local player's camera stays;
                // once it is gone, the Unity null check stops further attempts.
                if (playerCamera != null) {
                    DestroyImmediate(playerCamera.gameObject);
                }
                return;
            }
            if (stunned) {
                return;
            }

            HandleMovement();
            HandleJump();
            HandleFire();
        }

        /// <summary>
        /// A hit on a player who is already dead is ignored, so Die and its coroutines start only
        /// once per life.
        /// </summary>
        public void OnMissileHit()
        {
            if (!dead) {
                Die();
            }
        }

        void OnHeadStunned()
        {
            stunned = true;
            playerUi.SetStun(StunTime);
            // A new stun restarts the recovery, so an earlier stun cannot end this one early.
            if (stunRecovery != null) StopCoroutine(stunRecovery);
            stunRecovery = StartCoroutine(RecoverFromStun());
            Debug.Log("Stunned");
        }

        IEnumerator RecoverFromStun()
        {
            float startTime = Time.realtimeSinceStartup;

            // Timed in real seconds, so the stun lasts StunTime seconds even if the time scale
            // changes.
            while (startTime + StunTime > Time.realtimeSinceStartup) {
                yield return new WaitForEndOfFrame();
            }

            // While dead the flag stays set until Respawn clears it.
            stunned = dead;
            playerUi.ClearStun();
            Debug.Log("Stun released");
        }
    

        void Die()
        {
            dead = true;
            // Stunned is also set so input stops while dead; RecoverFromStun leaves it set as long
            // as dead is true.
            stunned = true;

            foreach (MeshRenderer renderer in renderers) {
                renderer.enabled = false;
            }
            GameObject deathAnimation = Instantiate(DeathAnimationPrefab, transform.position, transform.rotation);
            // The death animation is removed through the network server after 3.5 seconds, while
            // Respawn runs its own RespawnDelay wait.
            StartCoroutine(NetworkDestroy(deathAnimation, 3.5f));
            StartCoroutine(Respawn());
        }

        IEnumerator NetworkDestroy(GameObject gameObject, float delay)
        {
            float startTime = Time.realtimeSinceStartup;

            while (startTime + delay > Time.realtimeSinceStartup) {
                yield return new WaitForEndOfFrame();
            }

            NetworkServer.Destroy(gameObject);
        }

        IEnumerator Respawn()
        {
            float startTime = Time.realtimeSinceStartup;
            while (startTime + RespawnDelay > Time.realtimeSinceStartup) {
                yield return new WaitForEndOfFrame();
            }

            // Both flags are cleared before the move, so input resumes on the next fixed step.
            stunned = false;
            dead = false;
            RpcRespawn();
        }

        void RpcRespawn()
        {
            // Only the local player moves itself; with no start positions found, it lands at the
            // world origin.
            if (isLocalPlayer) {

                // Set the spawn point to origin as a default value
                Vector3 spawnPoint = Vector3.zero;

                if (spawnPoints == null) {
                    spawnPoints = FindObjectsOfType<NetworkStartPosition>();
                }

                // If there is a spawn point array and the array is not empty, pick one at random
                if (spawnPoints != null && spawnPoints.Length > 0) {
                    spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)].transform.position;
                }

                // Set the player's position to the chosen spawn point
                transform.position = spawnPoint;

                foreach (MeshRenderer renderer in renderers) {
                    renderer.enabled = true;
                }
            }
        }

        void HandleFire()
        {
            float time = Time.fixedTime;

            // The cooldown is checked before input and set only when a click fires: firing at
            // fixed time 5.0 with FireCooldown 1 blocks fire until 6.0.
            if (time < FireCooldownEnds) {
                return;
            }

            if (!Input.GetMouseButtonDown(1)) {
                return;
            }
            FireCooldownEnds = time + FireCooldown;

            Debug.Log("Fire Missile!");
            FireMissile();
        }

        void FireMissile()
        {
            Camera cam = GetCamera();
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // If the cursor ray hits nothing there is no target, so nothing fires, though the
            // cooldown is already spent.
            if (!Physics.Raycast(ray, out hit)) {
                return;
            }

            Vector3 fireDirection;
            Vector3 missilePosition = body.CachedTransform.position;
            fireDirection = hit.point - missilePosition;
            Vector3 normal = GetNormal();
            // Dropping the normal part of the aim and adding a unit normal tilts the shot upward:
            // a tangent length of 1 gives 45 degrees, and a length of 10 gives about 6 degrees
            // above the surface.
            fireDirection = (Vector3.ProjectOnPlane(fireDirection, normal) + normal).normalized;
            // The missile starts 2 units along the shot and 1 unit up from the body, so it spawns
            // ahead of and above the player.
            missilePosition += fireDirection * 2f + normal;

            CmdSpawnMissile(missilePosition, Quaternion.LookRotation(fireDirection));

        }

        public GameObject MissilePrefab = null;

        /// <summary>
        /// Runs on the server: the missile is spawned for all clients, given the planet centre and
        /// radius, then pushed along its forward axis.
        /// </summary>
        [Command]
        void CmdSpawnMissile(Vector3 position, Quaternion rotation)
        {
            GameObject missile = Instantiate(MissilePrefab, position, rotation);
            NetworkServer.Spawn(missile);
            var m = missile.GetComponent<Missile>();
            m.PlanetPosition = planet.transform.position;
            m.PlanetRadius = 50f;
            missile.GetComponent<Rigidbody>().AddForce(missile.transform.forward * MissileForce);
        }

        void HandleMovement()
        {
            Camera cam = GetCamera();
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit)) {
                return;
            }

            Vector3 moveDir = hit.point - body.CachedTransform.position;
            // Flattening onto the tangent plane keeps the push along the surface; the normal part
            // is dropped before normalizing.
            moveDir = Vector3.ProjectOnPlane(moveDir, GetNormal());
            moveDir.Normalize();
            // Force is added only while speed is under MaxVelocity; with a 0.02 s fixed step, each
            // push is 300 × 0.02 = 6.
            if (body.Rigidbody.velocity.magnitude < MaxVelocity) {
                body.Rigidbody.AddForce(moveDir * MoveForce * Time.fixedDeltaTime);
            }
        }

        Camera GetCamera()
        {
            return playerCamera.GetCamera();
        }

        void HandleJump()
        {
            float time = Time.fixedTime;
            if (time < JumpCooldownEnds) {
                return;
            }

            if (!Input.GetMouseButtonDown(0)) {
                return;
            }

            // A jump needs ground contact, and its impulse points along the normal, away from the
            // planet centre.
            if (!body.IsTouchingGround()) {
                return;
            }
            JumpCooldownEnds = time + JumpCooldown;

            Debug.Log("Apply Jump!");
            body.Rigidbody.AddForce(JumpForce * GetNormal(), ForceMode.Impulse);
            Debug.Log("Added impulse");
        }

        Vector3 GetNormal()
        {
            // Unit vector from the planet centre through the body, used as local up for movement,
            // jumps, firing and placement.
            Vector3 normal = body.GetPosition() - planet.GetPosition();
            normal.Normalize();
            return normal;
        }
    
        void PositionUI()
        {   
            // The UI hovers UiDistanceFromBody above the body and is turned so its up matches the
            // normal.
            Vector3 uiPos = body.CachedTransform.position + GetNormal() * UiDistanceFromBody;
            playerUi.SetPosition(uiPos);
            playerUi.SetNormal(GetNormal());
        }

        void PositionHead()
        {   
            // The head is placed HeadDistanceFromBody along the normal; if the cursor ray hits
            // nothing, it keeps its last facing.
            Vector3 headPos = body.CachedTransform.position + GetNormal() * HeadDistanceFromBody;
            head.SetPosition(headPos);

            Camera cam = GetCamera();
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit)) {
                return;
            }
            head.CachedTransform.LookAt(hit.point, GetNormal() * Time.fixedDeltaTime);
        }

        public Vector3 GetBodyPosition()
        {
            return body.CachedTransform.position;
        }
    }
}
