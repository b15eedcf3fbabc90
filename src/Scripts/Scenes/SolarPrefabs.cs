using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using static GameScenes;

// The solar scene's pooled prefabs (Unity keeps them as prefab assets): weapons, comet, power-ups, enemies, FX.
public static class SolarPrefabs
{
    /// <summary>
    /// Set by Pools and used by every helper below. A helper called outside Pools adds to whatever
    /// holder and list were last set.
    /// </summary>
    static Transform holder;
    static List<ObjectPooler.Pool> pools;

    // Builds each prefab as an inactive template under holder and returns the pools the ObjectPooler fills.
    public static List<ObjectPooler.Pool> Pools(Transform holder)
    {
        // Each call starts a fresh list, and the order of the sections sets the order of the pools
        // in it.
        SolarPrefabs.holder = holder;
        pools = new List<ObjectPooler.Pool>();
        Weapons();
        CometPrefab();
        PowerUps();
        Enemies();
        Effects();
        return pools;
    }

    //Weapons
    static void Weapons()
    {
        // Prefab arguments are pool key, pool size, tag, layer name and components. Bullets are
        // small trigger spheres with no drag.
        GameObject wpnP = Prefab("WpnP", 40, "WpnP", "WpnPlayer", typeof(Rigidbody), typeof(SphereCollider), typeof(WpnPBullet));
        Body(wpnP, 0.1f, 0f, 0f, 0.5f, true);
        WpnPBullet bullet = wpnP.GetComponent<WpnPBullet>();
        bullet.bulletComp = new[] { Model("bulletComp0", wpnP.transform, 0.4f).gameObject, Model("bulletComp1", wpnP.transform, 0.6f).gameObject };

        GameObject wpnEB = Prefab("WpnEB", 60, "WpnE", "WpnEnemy", typeof(Rigidbody), typeof(SphereCollider), typeof(WpnEBullet));
        Body(wpnEB, 0.1f, 0f, 0f, 0.5f, true);
        Model("model", wpnEB.transform, 0.5f);

        // Fireballs and missiles share the WpnEnemy2WpnPlayerHit layer.
        GameObject wpnEF = Prefab("WpnEF", 16, "WpnE", "WpnEnemy2WpnPlayerHit", typeof(Rigidbody), typeof(SphereCollider), typeof(WpnEFireball));
        Body(wpnEF, 0.5f, 10f, 2f, 1f, true);
        Model("model", wpnEF.transform, 1f);

        GameObject wpnEM = Prefab("WpnEM", 12, "WpnE", "WpnEnemy2WpnPlayerHit", typeof(Rigidbody), typeof(SphereCollider), typeof(WpnEMissile));
        // Only the missile is a solid collider rather than a trigger.
        Body(wpnEM, 1f, 8f, 4f, 0.5f, false);
        WpnEMissile missile = wpnEM.GetComponent<WpnEMissile>();
        missile.missileComp = Model("missileComp", wpnEM.transform, 0.5f).gameObject;
        missile.asLock = Sound("asLock", wpnEM.transform, 0.2f);
    }

    // An enemy laser (child of its enemy, aimed along its forward): line, impulse, beam and impact particles, loop and hit sounds.
    static WpnELaser Laser(string name, Transform parent, float x, float y, float z, float pitch, float yaw)
    {
        // Lasers are children, not pooled prefabs, so their tag and layer are set here directly.
        GameObject go = Obj(name, parent, typeof(LineRenderer), typeof(CinemachineImpulseSource), typeof(WpnELaser));
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localRotation = Quaternion.Euler(pitch, yaw, 0f);
        go.tag = "WpnE";
        go.layer = LayerMask.NameToLayer("WpnEnemy");
        go.GetComponent<LineRenderer>().material = Mat();
        WpnELaser laser = go.GetComponent<WpnELaser>();
        laser.laserFX = Particles("laserFX", go.transform, true);
        laser.impactFX = Particles("impactFX", go.transform, true);
        // Looping and play-on-awake, so the loop sounds whenever the laser object is turned on.
        laser.asLoop = Sound("asLoop", go.transform, 2f, true, true);
        laser.asHit = Sound("asHit", go.transform, 0.3f);
        return laser;
    }

    //Comet
    static void CometPrefab()
    {
        // A heavily damped trigger capsule of radius 4.
        GameObject go = Prefab("Comet", 10, "Untagged", "Comet", typeof(Rigidbody), typeof(CapsuleCollider), typeof(Comet));
        Rigidbody rb = go.GetComponent<Rigidbody>();
        rb.mass = 10f;
        rb.drag = 8f;
        rb.angularDrag = 5f;
        CapsuleCollider col = go.GetComponent<CapsuleCollider>();
        col.radius = 4f;
        col.isTrigger = true;
        Comet comet = go.GetComponent<Comet>();
        // A wider 15-unit trigger on the comet's layer, off until turned on.
        comet.airEnemyTrigger = Obj("airEnemyTrigger", go.transform, typeof(SphereCollider));
        comet.airEnemyTrigger.layer = go.layer;
        SphereCollider air = comet.airEnemyTrigger.GetComponent<SphereCollider>();
        air.radius = 15f;
        air.isTrigger = true;
        comet.airEnemyTrigger.SetActive(false);
        comet.spawner = Part("spawner", go.transform, 0f, 0f, 0f);
        comet.cometModel = Model("cometModel", go.transform, 4f).gameObject;
        comet.trailFX = Particles("trailFX", go.transform, true).gameObject;
        comet.spawnFX = Particles("spawnFX", go.transform, false).gameObject;
        // the spawn sound on spawnFX itself (Comet sets its volume while spawnFX is off); it plays on awake when spawnFX is shown
        comet.spawnFX.AddComponent<AudioSource>().clip = Clip("asSpawn", 1.5f);
        comet.spawnFX.SetActive(false);
        comet.asEngine = Sound("asEngine", go.transform, 2f, true);
    }

    //Power-ups and loot
    static void PowerUps()
    {
        // No layer name, so the default layer is kept.
        GameObject powL = Prefab("PowL", 8, "Untagged", null, typeof(Rigidbody), typeof(SphereCollider), typeof(GravityBody), typeof(PowL));
        Body(powL, 1f, 3f, 5f, 0.4f, false);
        PowL l = powL.GetComponent<PowL>();
        // The counts match PowL: powT's index is the power-up type 0 to 2, and Update turns
        // rotator 0 and 1.
        for (int i = 0; i < 3; i++)
            l.powT[i] = Model("powT" + i, powL.transform, 1f).gameObject;
        for (int i = 0; i < 2; i++)
            l.rotator[i] = Part("rotator" + i, powL.transform, 0f, 0f, 0f).gameObject;
        l.ps = Particles("ps", powL.transform, true);

        GameObject powS = Prefab("PowS", 60, "Untagged", null, typeof(Rigidbody), typeof(SphereCollider), typeof(GravityBody), typeof(PowS));
        Body(powS, 1f, 3f, 5f, 0.3f, false);
        PowS s = powS.GetComponent<PowS>();
        s.powMat = new[] { Mat(), Mat() };
        s.powRend = Model("powRend", powS.transform, 0.5f);
    }

    //Enemies
    static void Enemies()
    {
        // EArc: ground; turns to the ship, charges, then sweeps an arc of bullets or fans them out
        EMain e = Enemy<EArc>("EArc", 6, 2.5f, 4f, 60f, 600, "FXEExplodeM");
        EArc arc = e.GetComponent<EArc>();
        arc.chargeFX = Particles("chargeFX", e.transform, true);
        arc.asChargeSFX = Sound("asChargeSFX", e.transform, 2f);
        arc.asWpn = Sound("asWpn", e.transform, 0.2f);
        arc.acWpn = new[] { Clip("acWpn0", 0.2f), Clip("acWpn1", 0.3f) };
        // Both spawns share one point below the centre.
        arc.wpnSpawn = new[] { Part("wpnSpawn0", e.transform, 0f, -1.5f, 0f), Part("wpnSpawn1", e.transform, 0f, -1.5f, 0f) };
        arc.crystalRotator = Model("crystalRotator", e.transform, 1f, 0f, 2.5f).gameObject;

        // EBlip: ground; spins, dashes, shoots three bullets at the ship after each move
        e = Enemy<EBlip>("EBlip", 6, 1.5f, 2f, 30f, 300, "FXEExplodeS");
        EBlip blip = e.GetComponent<EBlip>();
        blip.wpnSpawn = Part("wpnSpawn", e.transform, 0f, 0.3f, 0f);
        blip.asWpn = Sound("asWpn", e.transform, 0.2f);
        blip.ringRotator = Model("ringRotator", e.transform, 2f).gameObject;

        // ECreep: popcorn flyer that EHub lets loose; no pull from the worlds
        e = Enemy<ECreep>("ECreep", 48, 1f, 0.5f, 10f, 50, "FXEExplodeS");
        Popcorn(e);
        // A gravity mass of 0 means the worlds do not pull it.
        e.GetComponent<GravityBody>().mass = 0f;
        e.GetComponent<ECreep>().worldCol = e.GetComponent<SphereCollider>();

        // ECross: air, steadfast; sweeping lasers all round, homing missiles
        e = Enemy<ECross>("ECross", 6, 6f, 30f, 300f, 2000, "FXEExplodeL");
        Air(e, 2f);
        ECross cross = e.GetComponent<ECross>();
        // One spawn 7.5 units out to each side, above and below, each turned to face outward.
        cross.missileSpawn = new[] {
            Part("missileSpawn0", e.transform, 7.5f, 0f, 0f, 0f, 90f), Part("missileSpawn1", e.transform, -7.5f, 0f, 0f, 0f, -90f),
            Part("missileSpawn2", e.transform, 0f, 7.5f, 0f, -90f, 0f), Part("missileSpawn3", e.transform, 0f, -7.5f, 0f, 90f, 0f) };
        cross.rotatorH = Part("rotatorH", e.transform, 0f, 0f, 0f).gameObject;
        cross.rotatorV = Part("rotatorV", e.transform, 0f, 0f, 0f).gameObject;
        cross.laserH = new GameObject[4];
        for (int i = 0; i < 4; i++)
            cross.laserH[i] = Laser("laserH" + i, cross.rotatorH.transform, 0f, 0f, 0f, 0f, 45f + 90f * i).gameObject;
        cross.laserV = new[] {
            Laser("laserV0", cross.rotatorV.transform, 0f, 0f, 0f, 90f, 0f).gameObject,
            Laser("laserV1", cross.rotatorV.transform, 0f, 0f, 0f, -90f, 0f).gameObject };
        // Lasers start off and show only when turned on.
        foreach (GameObject l in cross.laserH)
            l.SetActive(false);
        foreach (GameObject l in cross.laserV)
            l.SetActive(false);
        cross.crystalRotator = Model("crystalRotator", e.transform, 2f, 0f, 6f).gameObject;

        // EDeck: ground; charges, then fires from both sides while turning; a missile from the top now and then
        e = Enemy<EDeck>("EDeck", 6, 3f, 6f, 100f, 900, "FXEExplodeM");
        // Set after Enemy, which turns on only ground and hit detection.
        e.doDetectPlayerAir = true;
        EDeck deck = e.GetComponent<EDeck>();
        deck.wpnSpawnSide = new[] {
            Part("wpnSpawnSide0", e.transform, 3.5f, 0.5f, 0f, 0f, 90f), Part("wpnSpawnSide1", e.transform, -3.5f, 0.5f, 0f, 0f, -90f) };
        deck.wpnSpawnTop = Part("wpnSpawnTop", e.transform, 0f, 4f, 0f, -90f, 0f);
        deck.chargeFX = Particles("chargeFX", e.transform, true);
        deck.asChargeSFX = Sound("asChargeSFX", e.transform, 2f);
        deck.asWpn = Sound("asWpn", e.transform, 0.2f);
        deck.crystalRotator = Model("crystalRotator", e.transform, 1f, 0f, 3f).gameObject;

        // EDuo: ground; bursts of three paired bullets at a ship ahead
        e = Enemy<EDuo>("EDuo", 6, 2f, 3f, 50f, 500, "FXEExplodeS");
        EDuo duo = e.GetComponent<EDuo>();
        duo.asWpn = Sound("asWpn", e.transform, 0.2f);
        duo.wpnSpawn = new[] { Part("wpnSpawn0", e.transform, 1f, -1f, 2.5f), Part("wpnSpawn1", e.transform, -1f, -1f, 2.5f) };

        // EExGrav: air, steadfast; a gravity shield ahead pulls in and bounces off, fireballs at a ship behind
        e = Enemy<EExGrav>("EExGrav", 6, 5f, 25f, 250f, 1800, "FXEExplodeL");
        Air(e, 2f);
        EExGrav exGrav = e.GetComponent<EExGrav>();
        exGrav.wpnSpawn = Part("wpnSpawn", e.transform, 0f, 0f, -7f, 0f, 180f);
        exGrav.crystalRotator = Model("crystalRotator", e.transform, 2f, 0f, 5f).gameObject;
        // Added after Prefab made the object inactive, so it too waits for the pool to wake it.
        EExGravShield shield = e.gameObject.AddComponent<EExGravShield>();
        shield.gravityShieldTrans = Part("gravityShieldTrans", e.transform, 0f, 0f, 8f);
        // The field shares the enemy's layer.
        shield.gravityShieldTrans.gameObject.layer = e.gameObject.layer;
        SphereCollider field = shield.gravityShieldTrans.gameObject.AddComponent<SphereCollider>();
        field.radius = 4f;
        field.isTrigger = true;
        shield.asBounce = Sound("asBounce", e.transform, 0.3f);
        shield.acBounce = new[] { Clip("acBounce0", 0.2f), Clip("acBounce1", 0.4f) };

        // EHub: ground, steadfast; lets out waves of creeps, missiles now and then
        e = Enemy<EHub>("EHub", 6, 4f, 40f, 200f, 1500, "FXEExplodeL");
        Steadfast(e);
        e.doDetectPlayerAir = true;
        EHub hub = e.GetComponent<EHub>();
        // Eight points at radius 7 and height 2, tilted 10° up. The second ring is offset 22.5°
        // and the third has 12 points offset 15°.
        hub.creepSpawnCfg01 = Ring("creepSpawnCfg01_", e.transform, 8, 7f, 2f, 0f, -10f);
        hub.creepSpawnCfg02 = Ring("creepSpawnCfg02_", e.transform, 8, 7f, 4f, 22.5f, -30f);
        hub.creepSpawnCfg03 = Ring("creepSpawnCfg03_", e.transform, 12, 7f, 3f, 15f, -20f);
        hub.asSpawn = Sound("asSpawn", e.transform, 0.3f);
        hub.wpnSpawn = Part("wpnSpawn", e.transform, 0f, 5f, 0f, -90f, 0f);
        hub.rotator = Model("rotator", e.transform, 3f, 0f, 3f).gameObject;

        // EKami: ground; chases and rams the ship
        e = Enemy<EKami>("EKami", 6, 1.5f, 2f, 25f, 400, "FXEExplodeS");
        // Overrides what Enemy derives from mass 2, which is 4 and 30.
        e.colDmg = 20f;
        e.colForce = 120f;
        e.GetComponent<EKami>().crystalRotator = Model("crystalRotator", e.transform, 1f, 0f, 1.5f).gameObject;

        // EOdyssey: air, steadfast; rapid bullets from two spinning lugs, fireballs in turns
        e = Enemy<EOdyssey>("EOdyssey", 6, 6f, 30f, 300f, 2200, "FXEExplodeL");
        Air(e, 3f);
        EOdyssey ody = e.GetComponent<EOdyssey>();
        for (int i = 0; i < 2; i++)
        {
            // Lugs at x ±3.5, 5 forward; each spawn rides its lug 1 up and 2.5 ahead.
            ody.wpnSpawnRotator[i] = Part("wpnSpawnRotator" + i, e.transform, i == 0 ? 3.5f : -3.5f, 0f, 5f).gameObject;
            ody.wpnSpawn[i] = Part("wpnSpawn" + i, ody.wpnSpawnRotator[i].transform, 0f, 1f, 2.5f);
        }
        ody.asWpn = Sound("asWpn", e.transform, 0.2f);
        ody.crystalRotator = Model("crystalRotator", e.transform, 2f, 0f, 6f).gameObject;

        // ERamiel: air, steadfast; turns its underside to the ship for a laser, or spins out bullets
        e = Enemy<ERamiel>("ERamiel", 6, 5f, 25f, 250f, 2000, "FXEExplodeL");
        Air(e, 3f);
        ERamiel ramiel = e.GetComponent<ERamiel>();
        ramiel.laser = Laser("laser", e.transform, 0f, -5f, 0f, 90f, 0f).gameObject;
        ramiel.wpnSpawn = new Transform[4];
        for (int i = 0; i < 4; i++)
            ramiel.wpnSpawn[i] = Part("wpnSpawn" + i, e.transform, 6f * Mathf.Sin(i * Mathf.PI / 2f), 0f, 6f * Mathf.Cos(i * Mathf.PI / 2f), 0f, 90f * i);
        ramiel.crystalRotator = Model("crystalRotator", e.transform, 2f, 0f, 5f).gameObject;
        ramiel.chargeFX = Particles("chargeFX", e.transform, true);
        ramiel.asChargeSFX = Sound("asChargeSFX", e.transform, 2f);
        ramiel.puffFX = Particles("puffFX", e.transform, false);
        ramiel.asPuffSFX = Sound("asPuffSFX", e.transform, 0.5f);
        ramiel.asWpn = Sound("asWpn", e.transform, 0.2f);
        // Turned off only after its effects are attached.
        ramiel.laser.SetActive(false);

        // ESparow: ground; wanders and drops vortices behind it while the ship is near
        e = Enemy<ESparow>("ESparow", 6, 2.5f, 4f, 80f, 800, "FXEExplodeM");
        ESparow sparow = e.GetComponent<ESparow>();
        sparow.vortexSpawn = new[] {
            Part("vortexSpawn0", e.transform, 2f, 1.5f, -3.5f, 0f, 150f), Part("vortexSpawn1", e.transform, -2f, 1.5f, -3.5f, 0f, 210f) };
        sparow.asSpawn = Sound("asSpawn", e.transform, 0.3f);
        sparow.crystalRotator = Model("crystalRotator", e.transform, 1f, 0f, 2.5f).gameObject;

        // ETank: ground; aims its cylinder at the ship, then a laser, a bullet burst or a bullet fork
        e = Enemy<ETank>("ETank", 6, 3f, 10f, 150f, 1200, "FXEExplodeM");
        ETank tank = e.GetComponent<ETank>();
        tank.wpnSpawn00 = Part("wpnSpawn00", e.transform, 0f, 1.5f, 1.5f);
        // The fork rotator sits 2.5 ahead of wpnSpawn00, and its two spawns sit 0.6 to either
        // side.
        tank.wpnSpawn01Rotator = Part("wpnSpawn01Rotator", tank.wpnSpawn00, 0f, 0f, 2.5f).gameObject;
        Transform fork = tank.wpnSpawn01Rotator.transform;
        tank.wpnSpawn01 = new[] { Part("wpnSpawn010", fork, 0.6f, 0f, 0f), Part("wpnSpawn011", fork, -0.6f, 0f, 0f) };
        tank.laser = Laser("laser", tank.wpnSpawn00, 0f, 0f, 1f, 0f, 0f).gameObject;
        tank.laser.SetActive(false);
        tank.asWpn = Sound("asWpn", e.transform, 0.2f);
        tank.acWpn = new[] { Clip("acWpn0", 0.2f), Clip("acWpn1", 0.3f) };
        tank.crystalRotator = Model("crystalRotator", e.transform, 1f, 0f, 3f).gameObject;
        tank.chargeFX = Particles("chargeFX", e.transform, true);
        tank.asChargeSFX = Sound("asChargeSFX", e.transform, 2f);
        tank.puffFX = Particles("puffFX", e.transform, false);
        tank.asPuffSFX = Sound("asPuffSFX", e.transform, 0.5f);

        // ETravlr: ground; slides one way, then another, dropping bullets behind
        e = Enemy<ETravlr>("ETravlr", 6, 1.5f, 2f, 40f, 400, "FXEExplodeS");
        Slide(e);
        e.GetComponent<ETravlr>().asWpn = Sound("asWpn", e.transform, 0.2f);

        // ETur: ground, steadfast turret; fireballs at the ship
        e = Enemy<ETur>("ETur", 6, 2.5f, 20f, 150f, 1000, "FXEExplodeM");
        Steadfast(e);
        e.doDetectPlayerAir = true;
        ETur tur = e.GetComponent<ETur>();
        tur.wpnSpawn = Part("wpnSpawn", e.transform, 0f, 3.7f, 0f);
        tur.crystalRotator = Model("crystalRotator", e.transform, 1f, 0f, 2.5f).gameObject;

        // EVir: ground; infects its world, turns three lasers round when the ship comes near
        e = Enemy<EVir>("EVir", 6, 3f, 6f, 120f, 1200, "FXEExplodeM");
        EVir vir = e.GetComponent<EVir>();
        vir.rotator = Part("rotator", e.transform, 0f, 0f, 0f).gameObject;
        vir.laser = new GameObject[3];
        for (int i = 0; i < 3; i++)
            vir.laser[i] = Laser("laser" + i, vir.rotator.transform, 0f, -1f, 0f, 6f, 120f * i).gameObject;
        foreach (GameObject l in vir.laser)
            l.SetActive(false);
        vir.chargeFX = Particles("chargeFX", e.transform, true);
        vir.asChargeSFX = Sound("asChargeSFX", e.transform, 2f);
        vir.puffFX = Particles("puffFX", e.transform, false);
        vir.asPuffSFX = Sound("asPuffSFX", e.transform, 0.5f);
        vir.infectFX = Particles("infectFX", e.transform, true);
        vir.asInfectSFX = Sound("asInfectSFX", e.transform, 0.3f);

        // EVortex: popcorn crawler that ESparow drops
        e = Enemy<EVortex>("EVortex", 30, 1f, 0.5f, 8f, 50, "FXEExplodeS");
        // Popcorn first, then Slide, which sets drag and gravity mass over Enemy's values.
        Popcorn(e);
        Slide(e);
        EVortex vortex = e.GetComponent<EVortex>();
        vortex.rotator = Model("rotator", e.transform, 1.5f).gameObject;
        vortex.worldCol = e.GetComponent<SphereCollider>();
    }

    // Rigidbody, collider, GravityBody, EMain, the type's script and EFXHitFlash; tag and layer Enemy; a crash sound, a model.
    static EMain Enemy<T>(string key, int size, float radius, float mass, float shield, int score, string explode) where T : MonoBehaviour
    {
        GameObject go = Prefab(key, size, "Enemy", "Enemy", typeof(Rigidbody), typeof(SphereCollider), typeof(GravityBody), typeof(EMain), typeof(T),
            typeof(EFXHitFlash));
        Body(go, mass, 2f, 5f, radius, false);
        EMain e = go.GetComponent<EMain>();
        e.shieldStart = e.shield = shield;
        e.scoreReward = score;
        // Collision damage and force follow mass. Mass 4 gives 4 and 40, mass 30 gives 20 and 200,
        // and mass 0.5 gives 4 and 30.
        e.colDmg = Mathf.Clamp(mass, 4f, 20f);
        e.colForce = Mathf.Clamp(mass * 10f, 30f, 200f);
        e.asCrash = Sound("asCrash", go.transform, 0.4f);
        e.FXExplStr = explode;
        e.FXExplSeqDelay = 0.15f;
        e.doDetectPlayer = true;
        e.doDetectPlayerByHit = true;
        e.hitFX = go.GetComponent<EFXHitFlash>();
        // The model's size equals the collider's diameter.
        e.hitFX.Renderers = new[] { Model("model", go.transform, radius * 2f) };
        return e;
    }

    // Flies: no pull from the worlds (their grav hooks still guide it), heavier damping, sees a ship in the air too.
    static void Air(EMain e, float angularDrag)
    {
        e.GetComponent<GravityBody>().mass = 0f;
        e.GetComponent<Rigidbody>().drag = 1f;
        e.GetComponent<Rigidbody>().angularDrag = angularDrag;
        e.doDetectPlayerAir = true;
        // Steadfast then fixes colDmg at 20 whatever the mass.
        Steadfast(e);
    }

    /// <summary>
    /// Must run after Enemy so its colDmg of 20 replaces the mass-based value.
    /// </summary>
    static void Steadfast(EMain e)
    {
        e.isSteadfast = true;
        e.colDmg = 20f;
    }

    static void Popcorn(EMain e)
    {
        e.isPopcorn = true;
        // Turns off detection that Enemy turned on, so it must run after Enemy.
        e.doDetectPlayer = e.doDetectPlayerByHit = false;
        e.colDmg = 5f;
        e.colForce = 40f;
    }

    // Moved by velocity changes each step: a strong drag holds its speed, and a pull as strong keeps it on its world.
    static void Slide(EMain e)
    {
        e.GetComponent<Rigidbody>().drag = 100f;
        e.GetComponent<Rigidbody>().angularDrag = 100f;
        e.GetComponent<GravityBody>().mass = 50f;
    }

    // Spawn points in a ring round the object, facing out and tilted by pitch.
    static GameObject[] Ring(string name, Transform parent, int count, float radius, float height, float yaw0, float pitch)
    {
        GameObject[] ring = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // With count 8 and yaw0 22.5 the yaws are 22.5, 67.5, … 337.5. Each point is (0,
            // height, radius) turned by its yaw, so it faces outward.
            float yaw = yaw0 + 360f * i / count;
            Vector3 p = Quaternion.Euler(0f, yaw, 0f) * new Vector3(0f, height, radius);
            ring[i] = Part(name + i, parent, p.x, p.y, p.z, pitch, yaw).gameObject;
        }
        return ring;
    }

    //Effects: particles, a sound sequence, then back to the pool
    static void Effects()
    {
        // Arguments are pool key, pool size, clip length and deactivateDelay.
        Fx("FXPBomb", 3, 1.5f, 1f);
        Fx("FXPExplode", 2, 2f, 1.5f);
        Fx("FXObj2ObjCol", 10, 0.3f, 0.5f);
        Fx("FXWpnEMissS", 30, 0.2f, 0.3f);
        Fx("FXWpnEHitS", 20, 0.2f, 0.3f);
        Fx("FXWpnEHitL", 12, 0.6f, 0.8f);
        Fx("FXWpnELaserDissipate", 8, 0.5f, 0.6f);
        Fx("FXWpnPMissS", 30, 0.2f, 0.3f);
        Fx("FXWpnPHitS", 30, 0.2f, 0.3f);
        Fx("FXEExplodeS", 30, 0.5f, 0.8f);
        Fx("FXEExplodeM", 12, 1f, 1.2f);
        Fx("FXEExplodeL", 8, 1.5f, 2f);
    }

    static void Fx(string key, int size, float soundLength, float deactivateDelay)
    {
        GameObject go = Prefab(key, size, "Untagged", null);
        ParticleSystem ps = go.AddComponent<ParticleSystem>();
        var main = ps.main;
        main.loop = false;
        // One non-looping burst whose duration and particle lifetime both equal deactivateDelay.
        main.duration = deactivateDelay;
        main.startLifetime = deactivateDelay;
        FXSeq01 seq = go.AddComponent<FXSeq01>();
        seq.seqAS = go.AddComponent<AudioSource>();
        // Off, so nothing sounds by itself when a pooled copy wakes.
        seq.seqAS.playOnAwake = false;
        seq.seqAC = new[] { Clip(key + "0", soundLength), Clip(key + "1", soundLength) };
        seq.deactivateDelay = deactivateDelay;
    }

    //Prefab kit
    // An inactive template under the holder, pooled under its key (components added once it is inactive, so nothing wakes).
    static GameObject Prefab(string key, int size, string tag, string layer, params Type[] components)
    {
        GameObject go = Obj(key, holder);
        // Deactivated before tag, layer and components are set. The layer name must exist, because
        // NameToLayer gives -1 for an unknown name and -1 is not a valid layer.
        go.SetActive(false);
        go.tag = tag;
        if (layer != null) go.layer = LayerMask.NameToLayer(layer);
        foreach (Type t in components)
            go.AddComponent(t);
        // The key is the name the pool is fetched by, and the name Enemy's explode strings refer
        // to.
        pools.Add(new ObjectPooler.Pool { key = key, prefab = go, size = size });
        return go;
    }

    static void Body(GameObject go, float mass, float drag, float angularDrag, float radius, bool trigger)
    {
        Rigidbody rb = go.GetComponent<Rigidbody>();
        rb.mass = mass;
        rb.drag = drag;
        rb.angularDrag = angularDrag;
        SphereCollider col = go.GetComponent<SphereCollider>();
        col.radius = radius;
        col.isTrigger = trigger;
    }

    // Placeholder art: a renderer with a blank material, of a size.
    static Renderer Model(string name, Transform parent, float size, float x = 0f, float y = 0f)
    {
        MeshRenderer r = Add<MeshRenderer>(name, parent);
        r.material = Mat();
        // Local z is always 0 and the scale is uniform.
        r.transform.localPosition = new Vector3(x, y, 0f);
        r.transform.localScale = Vector3.one * size;
        return r;
    }

    static ParticleSystem Particles(string name, Transform parent, bool loop)
    {
        ParticleSystem ps = Add<ParticleSystem>(name, parent);
        var main = ps.main;
        main.loop = loop;
        // One-second systems, looping or one-shot as asked.
        main.duration = 1f;
        main.startLifetime = 1f;
        return ps;
    }
}
