// Stand-in for the prefabs made in the Unity editor (the Resources folder): each builder makes the
// prefab once, and the game clones it with Instantiate.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>One appearance child per NumberAppearance value, in that enum's order.</summary>
    static readonly string[] NumberAppearances =
    {
        "PrimeInactiveBlue", "PrimeInactiveMagenta", "PrimeInactiveTeal", "PrimeInactiveOrange", "PrimeInactivePurple", "PrimeInactiveRed",
        "PrimeActiveBlue", "PrimeActiveMagenta", "PrimeActiveTeal", "PrimeActiveOrange", "PrimeActivePurple", "PrimeActiveRed",
        "CompositeInactive", "CompositeActive",
        "Bomb",
    };

    /// <summary>The stage: walls just outside the logical bounds, a trigger around them and one in the middle.</summary>
    static GameObject BuildLevel()
    {
        var root = Make("Level", null, Vector3.zero, active: false);
        var level = Add<LevelState>(root);
        var bounds = Platform.Current.LogicalBounds;
        var width = bounds.width;
        var height = bounds.height;
        level.Bounds = new Collider[]
        {
            Box("Bounds_Top", root.transform, new Vector3(0f, bounds.yMax + 0.5f, 0f), new Vector3(width + 2f, 1f, 2f), trigger: false, layer: 2),
            Box("Bounds_Bottom", root.transform, new Vector3(0f, bounds.yMin - 0.5f, 0f), new Vector3(width + 2f, 1f, 2f), trigger: false, layer: 2),
            Box("Bounds_Left", root.transform, new Vector3(bounds.xMin - 0.5f, 0f, 0f), new Vector3(1f, height + 2f, 2f), trigger: false, layer: 2),
            Box("Bounds_Right", root.transform, new Vector3(bounds.xMax + 0.5f, 0f, 0f), new Vector3(1f, height + 2f, 2f), trigger: false, layer: 2),
        };
        level.ExtantBounds = Box("ExtantBounds", root.transform, Vector3.zero, new Vector3(width + 3f, height + 3f, 4f), trigger: true, layer: 2);
        level.CentralCollider = Box("CentralCollider", root.transform, Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true, layer: 2);
        Text("TutorialText", root.transform, new Vector3(0f, 3f, 0f), active: false);
        // Stages sit 30 units apart: the one the camera leaves fades out, the next fades in.
        Add<DistanceFader>(root);
        return root;
    }

    /// <summary>
    /// A number piece: label, appearances, a free body and a solid sphere. Enemy and boss prefabs
    /// add their parts to this.
    /// </summary>
    static Number NumberBase(string name, Transform parent = null, Vector3 localPosition = default(Vector3), bool collider = true)
    {
        var root = Make(name, parent, localPosition);
        var number = Add<Number>(root);
        number.Label = Text("Label", root.transform, new Vector3(0f, 0f, -0.1f), "1");
        number.Appearances = new GameObject[NumberAppearances.Length];
        for (var i = 0; i < NumberAppearances.Length; i++)
        {
            number.Appearances[i] = Sprite(NumberAppearances[i], root.transform);
        }
        number.Beams = new Material[0];
        Add<Rigidbody>(root).drag = 0f;
        if (collider)
        {
            Add<SphereCollider>(root).radius = 0.5f;
        }
        Add<AudioSource>(root);
        return number;
    }

    static GameObject BuildNumber(string name)
    {
        return NumberBase(name).gameObject;
    }

    static GameObject BuildNumberSlot()
    {
        var root = Make("NumberSlot");
        Add<NumberSlot>(root);
        return root;
    }

    /// <summary>The part that turns; the scripts can't turn the root, which owns enabling and disabling.</summary>
    static Transform Rotator(Number number)
    {
        return Make("Rotator", number.transform).transform;
    }

    static GameObject BuildArmoredAsteroid()
    {
        var number = NumberBase("ArmoredAsteroid");
        var armored = Add<ArmoredAsteroid>(number.gameObject);
        armored.ObjectToRotate = Rotator(number);
        armored.SheildSprite = Sprite("Shield", armored.ObjectToRotate);
        return number.gameObject;
    }

    /// <summary>Two beams from opposite sides of the rotator, each pointing out along its own right.</summary>
    static GameObject BuildLaserShooter()
    {
        var number = NumberBase("LaserShooter");
        var shooter = Add<LaserShooter>(number.gameObject);
        shooter.ObjectToRotate = Rotator(number);
        shooter.LaserRight = Add<LineRenderer>(Make("LaserRight", shooter.ObjectToRotate, new Vector3(0.35f, 0f, 0f)));
        shooter.LaserLeft = Add<LineRenderer>(Make("LaserLeft", shooter.ObjectToRotate, new Vector3(-0.35f, 0f, 0f)));
        shooter.LaserLeft.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
        shooter.LaserRightParticles = Particles(Make("LaserRightParticles", shooter.LaserRight.transform));
        shooter.LaserLeftParticles = Particles(Make("LaserLeftParticles", shooter.LaserLeft.transform));
        return number.gameObject;
    }

    /// <summary>A gun on a pivot; the shooter turns the pivot, and the gun points along the pivot's up.</summary>
    static Transform Gun(string name, Transform pivot, float side)
    {
        var gun = Sprite(name, pivot, new Vector3(0f, 0.4f * side, 0f)).transform;
        gun.localEulerAngles = new Vector3(0f, 0f, side > 0f ? 0f : 180f);
        return gun;
    }

    static void AddBulletShooter(Number number)
    {
        Add<BulletShooter>(number.gameObject).Gun = Gun("Gun", Make("GunPivot", number.transform).transform, 1f);
    }

    static GameObject BuildBulletShooter()
    {
        var number = NumberBase("BulletShooter");
        AddBulletShooter(number);
        return number.gameObject;
    }

    static GameObject BuildDoubleShooter()
    {
        var number = NumberBase("DoubleShooter");
        var pivot = Make("GunPivot", number.transform).transform;
        var shooter = Add<DoubleShooter>(number.gameObject);
        shooter.Guns.Add(Gun("Gun1", pivot, 1f));
        shooter.Guns.Add(Gun("Gun2", pivot, -1f));
        return number.gameObject;
    }

    static GameObject BuildBombAsteroid()
    {
        var number = NumberBase("BombAsteroid");
        Add<Bomb>(number.gameObject).Ring = Add<SpriteRenderer>(Make("Ring", number.transform));
        return number.gameObject;
    }

    static void AddFullShield(Number number)
    {
        var shielded = Add<FullyShieldedAsteroid>(number.gameObject);
        shielded.ObjectToRotate = Rotator(number);
        shielded.ShieldSprite = Sprite("Shield", shielded.ObjectToRotate);
    }

    static GameObject BuildFullyShieldedAsteroid()
    {
        var number = NumberBase("FullyShieldedAsteroid");
        AddFullShield(number);
        return number.gameObject;
    }

    static GameObject BuildFullyShieldedShooter()
    {
        var number = NumberBase("FullyShieldedShooter");
        AddFullShield(number);
        AddBulletShooter(number);
        return number.gameObject;
    }

    static GameObject BuildBombatron()
    {
        var number = NumberBase("Bombatron");
        var boss = Add<Bombatron>(number.gameObject);
        boss.ObjectToRotate = Rotator(number);
        boss.Shields = new GameObject[3];
        for (var i = 0; i < boss.Shields.Length; i++)
        {
            boss.Shields[i] = Sprite("Shield" + (i + 1), boss.ObjectToRotate);
        }
        return number.gameObject;
    }

    static GameObject BuildFinalBoss()
    {
        var number = NumberBase("FinalBoss");
        var boss = Add<FinalBoss>(number.gameObject);
        boss.ObjectToRotate = Rotator(number);
        boss.Label = number.Label;
        boss.ObjectsToEnableWhenBroken = new[] { Sprite("BrokenCore", number.transform, Vector3.zero, active: false) };
        boss.GlitchSprites = new[]
        {
            Sprite("Glitch1", number.transform, Vector3.zero, active: false),
            Sprite("Glitch2", number.transform, Vector3.zero, active: false),
        };
        boss.Shield1 = Sprite("Shield1", number.transform).transform;
        boss.Shield2 = Sprite("Shield2", number.transform).transform;
        boss.Shield3 = Sprite("Shield3", number.transform).transform;
        return number.gameObject;
    }

    /// <summary>Two banners crossing the screen in opposite directions, one naming the boss.</summary>
    static GameObject BuildBossAlert()
    {
        var root = Make("BossAlert");
        var alert = Add<BossAlert>(root);
        alert.TopBanner = Sprite("TopBanner", root.transform, new Vector3(10f, 3f, -0.5f));
        alert.BottomBanner = Sprite("BottomBanner", root.transform, new Vector3(-10f, -5f, -0.5f));
        alert.BossNameTextMesh = Text("BossName", alert.TopBanner.transform, new Vector3(0f, 0f, -0.1f));
        alert.ScrollTime = 3;
        alert.BannerPosition = new AnimationCurve(new Keyframe(0f, 10f), new Keyframe(1f, -10f));
        return root;
    }

    static GameObject BuildBullet()
    {
        var root = Make("Bullet");
        Add<Bullet>(root);
        Add<Renderer>(root);
        var sphere = Add<SphereCollider>(root);
        sphere.radius = 0.1f;
        sphere.isTrigger = true;
        return root;
    }

    static GameObject BuildShockwave()
    {
        var root = Make("Shockwave");
        var sphere = Add<SphereCollider>(root);
        sphere.radius = 1f;
        sphere.isTrigger = true;
        Add<Shockwave>(root).Rings = new[] { Add<SpriteRenderer>(Make("Ring", root.transform)) };
        return root;
    }

    static GameObject BuildDefendMothershipText()
    {
        var text = Text("DefendMothershipText", null, Vector3.zero, "DEFEND THE MOTHERSHIP");
        Add<Renderer>(text.gameObject);
        Add<TimedFader>(text.gameObject).Animation = Frames(0.3f, 0f, 2f, 1f, 0.5f, 0f);
        return WithTimedDestroyer(text, 3f).gameObject;
    }

    static GameObject BuildCoin()
    {
        var root = Make("PrimeCoin");
        Add<PrimeCoin>(root);
        Add<Renderer>(root);
        return root;
    }

    static GameObject BuildParticles(string name, float lifetime)
    {
        return WithTimedDestroyer(Particles(Make(name)), lifetime).gameObject;
    }

    /// <summary>A particle system that plays slower in slow time.</summary>
    static ParticleSystem Particles(GameObject go)
    {
        Add<ParticleSpeeder>(go);
        return Add<ParticleSystem>(go);
    }

    static GameObject BuildShipExplosion()
    {
        var root = BuildParticles("ShipExplosion", 2f);
        Add<AudioSource>(root);
        return root;
    }

    static GameObject BuildAbilityText(string name, string text)
    {
        var label = Text(name, null, Vector3.zero, text);
        Add<TimeSlowText>(label.gameObject);
        return label.gameObject;
    }
}
