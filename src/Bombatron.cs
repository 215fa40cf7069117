/*
 * Runs a spinning boss that carries a number built from random primes and fires bombs in bursts.
 * SetPrimes must run before Start, because Start scrambles the number from the primes array.
 * Health starts at the shield count. Each Damage call removes one shield, shrinks the collider,
 * draws a number with more factors and restarts the burst timer. Update counts down on independent
 * time and calls Shoot, which releases each bomb into the level moving outward from the rim.
 */
using UnityEngine;

internal class Bombatron : MonoBehaviour
{
    public Transform ObjectToRotate;
    public GameObject[] Shields;
    
    public bool IsAllowedToShoot = true;

    private const float ShieldFlashDuration = 0.1f;

    int[] primes;
    int health = 0;

    const float BurstDelay = 4f;
    const float ShotDelay = 0.25f;
    const int ShotCount = 2;
    
    float nextShootTime;
    int shotCount;

    void Start()
    {
        ObjectToRotate.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));        
        health = Shields.Length;
        ScrambleNumber();
        GetComponent<SphereCollider>().radius = GetRadius();
        nextShootTime = BurstDelay;
        shotCount = ShotCount;
    }

    public void SetPrimes(int[] primes)
    {
        this.primes = primes;
    }

    void Update()
    {
        ObjectToRotate.localEulerAngles = new Vector3(0, 0, ObjectToRotate.localEulerAngles.z + 10 * Time.deltaTime * Time2.IndependentTimeScale);

        IsAllowedToShoot = true;

        if (nextShootTime > 0)
            nextShootTime -= Time2.IndependentTimeDelta;
        if (IsAllowedToShoot && nextShootTime <= 0)
        {
            Shoot();
            // The boss fires two shots 0.25 s apart and then pauses for 4 s. Once the burst's last
            // shot fires, the timer resets to BurstDelay and the count refills.
            nextShootTime = shotCount <= 1 ? BurstDelay : ShotDelay;
            shotCount = shotCount <= 1 ? ShotCount : shotCount - 1;
        }
    }

    void ScrambleNumber()
    {
        int value = 1000;
        while (value > 100)
        {
            value = 1;
            // More damage means more factors: with 3 shields, full health multiplies 2 primes and
            // one hit makes it 3. Any product above 100 is redrawn.
            for (int i = 0; i < 2 + (Shields.Length - health); i++)
                value *= primes[UnityEngine.Random.Range(0, primes.Length)];
        }
        GetComponent<Number>().Value = value;
    }

    float GetRadius()
    {
        // With 3 remaining shields the radius is 0.85 + 0.45 = 1.3.
        return 0.85f + 0.15f * health;
    }

    public bool CanApproachFrom(Vector3 position)
    {
        return false;
    }

    public void Damage()
    {
        --health;
        GetComponent<SphereCollider>().radius = GetRadius();
        for (int index = 0; index < Shields.Length; ++index)
            Shields[index].SetActive(index < health);
        ScrambleNumber();
        nextShootTime = BurstDelay;
        shotCount = ShotCount;
    }

    public bool IsDead()
    {
        return health == 0;
    }

    void Shoot()
    {
        var levelState = Utility.GetComponentInParents<LevelState>(transform);
        var bomb = levelState.AddPrefab("BombAsteroid").GetComponent<Bomb>();
        bomb.transform.parent = transform;
        float angle = UnityEngine.Random.Range(0, 360);
        // Converts the degrees to radians and places the bomb on the current rim, slightly forward
        // in z. It is then reparented to the level, and its velocity is the offset from the
        // centre, so its starting speed equals the radius.
        bomb.transform.localPosition = new Vector3(Mathf.Cos(angle * Mathf.PI / 180) * GetRadius(), Mathf.Sin(angle * Mathf.PI / 180) * GetRadius(), 0.2f);
        bomb.transform.parent = levelState.transform;
        bomb.Timer = 0;
        bomb.GetComponent<Number>().TargetSpeed = 1.5f;
        bomb.GetComponent<Number>().GetComponent<Rigidbody>().velocity = bomb.transform.position - transform.position;
        bomb.OverrideExplosionTime = Bomb.ExplosionTime * 1.5f;
        Utility.Play(GetComponent<AudioSource>(), "BulletFire");
        bomb.GetComponent<Collider>().isTrigger = true; // Hitting OOB collider explodes the bomb and we reject KnockedAway even goes it goes flying off screen
    }
}
