/*
 * Builds the game world in code and hands the pieces other code needs back through the
 * GameController passed to BuildWorld: spawn points, player, effects handler, enemy generator, and
 * the parents of the bosses and finds. BuildWorld lays out the map, then gives each actor its
 * body, model and settings through the shape helpers and the small placement and collider helpers,
 * and ends with BuildOnline. The offline player and the online player prefab share one set of
 * spell prefabs. The hyena and bear prefabs feed both the enemy generator and every battle wave.
 * Some steps depend on earlier ones, such as the skin name being set before the online player is
 * registered under it, and the player existing before the camera, generator and effects handler
 * point at it.
 */
using System.Linq;
using EnergyBarToolkit;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The world of the scene: ground, lake, food and finds, spawn points, camera, the player, the
/// enemies with their generator, the boss and the family, the battles, the online parts, and the
/// prefabs that the code clones or loads by name.
/// </summary>
public static partial class GameScene
{
    /// <summary>
    /// Fills game's fields as it goes, so once it returns, spawnPoints, player, effectsHandler,
    /// enemyGenerator, giantBossesParent, magicItemsParent and surpriseObjectController are all
    /// set.
    /// </summary>
    static void BuildWorld(GameController game)
    {
        // The map: a flat ground with a lake, walls at its edge, food and a few finds.
        GameObject world = Root("World");
        GameObject ground = Place("Terrain", world, Vector3.zero, "Terrain");
        ground.layer = LayerMask.NameToLayer("Terrain");
        // The ground box is 10 high and centred at y = -5, so its top face is y = 0 and the 600 by
        // 600 floor spans -300 to 300 on x and z.
        Box(ground, new Vector3(0f, -5f, 0f), new Vector3(600f, 10f, 600f));
        GameObject lake = Place("Lake", world, new Vector3(-40f, 0f, -50f), "Water");
        lake.layer = LayerMask.NameToLayer("Water");
        // The lake box's top also sits at y = 0, one unit deep. At (-40, 0, -50) and 30 wide, it
        // covers x from -55 to -25 and z from -65 to -35.
        Box(lake, new Vector3(0f, -0.5f, 0f), new Vector3(30f, 1f, 30f));
        lake.AddComponent<UnityStandardAssets.Water.Water>();
        // The ripple child starts inactive, and the Water component holds it as its effect.
        lake.AddComponent<Water>().rippleEffect = Obj("Ripples", lake, false);
        for (int i = 0; i < 4; i++)
        {
            // Each wall is the point (0, 25, 300) turned in 90° steps about Y: i = 0 gives (0, 25,
            // 300), i = 1 gives (300, 25, 0), i = 2 gives (0, 25, -300) and i = 3 gives (-300, 25,
            // 0), which are the four edges of the floor.
            GameObject wall = Place("Boundary" + (i + 1), world, Quaternion.Euler(0f, 90f * i, 0f) * new Vector3(0f, 25f, 300f), "BoundaryCollider");
            // Even walls run along x and odd walls along z, so each wall's long side follows its
            // edge. A height of 50 centred at 25 puts the bottom of each wall at y = 0.
            Box(wall, Vector3.zero, i % 2 == 0 ? new Vector3(600f, 50f, 2f) : new Vector3(2f, 50f, 600f));
        }
        GameObject food = Obj("Food", world);
        Vector3[] mushrooms = { new Vector3(15f, 0.5f, 40f), new Vector3(-20f, 0.5f, 45f), new Vector3(40f, 0.5f, 10f), new Vector3(-90f, 0.5f, 30f) };
        for (int i = 0; i < mushrooms.Length; i++)
        {
            GameObject mushroom = Place("Mushroom" + (i + 1), food, mushrooms[i], "Mushroom");
            Sphere(mushroom, 1f);
            mushroom.AddComponent<Food>();
            mushroom.AddComponent<Mushroom>();
            // Fixed view IDs 900 to 903, so every client gives the same mushroom the same network
            // identity.
            mushroom.AddComponent<PhotonView>().viewID = 900 + i;
        }
        // A single log with a solid box, not a trigger like the pickups, owned by the player and
        // numbered 1.
        Log log = Place("Log1", world, new Vector3(-60f, 0.5f, 20f)).AddComponent<Log>();
        Box(log.gameObject, Vector3.zero, new Vector3(3f, 1f, 1f));
        log.owner = Constants.LogOwner.kOwnerPlayer;
        log.logNumber = 1;
        log.mateNumber = -1;

        GameObject points = Root("SpawnPoints");
        Vector3[] spawns = { Vector3.zero, new Vector3(-100f, 0f, 60f), new Vector3(90f, 0f, -80f) };
        // Select's index gives each point a 1-based number: the origin is 1, (-100, 0, 60) is 2
        // and (90, 0, -80) is 3. The array keeps that order, so spawnPoints[i] has number i + 1.
        game.spawnPoints = spawns.Select((position, i) =>
        {
            PlayerSpawnPoint point = Place("SpawnPoint" + (i + 1), points, position).AddComponent<PlayerSpawnPoint>();
            point.spawnPointNumber = i + 1;
            point.fireObj = Obj("Fire", point, false);
            return point;
        }).ToArray();
        // The bonfire is tied to spawnPoints[1], the second point at (-100, 0, 60), and stands 30
        // units further along z at (-100, 0.5, 90).
        Pickup<Bonfire>("Bonfire", world, new Vector3(-100f, 0.5f, 90f), "Bonfire").spawnPoint = game.spawnPoints[1];

        // Weather and daytime: the lightning that EffectsHandler looks up and the live combinations.
        GameObject sky = Root("Sky");
        sky.AddComponent<DigitalRuby.ThunderAndLightning.ThunderAndLightningScript>();
        sky.AddComponent<AudioSource>().playOnAwake = false;
        LiveSceneHandler live = sky.AddComponent<LiveSceneHandler>();
        // Four lights, in this order, each on an inactive child named after its combination.
        live.liveCombinations = new[] { "NightDay", "AfternoonDay", "NightAfternoon", "AfternoonAfternoon" }.Select(name =>
        {
            GameObject combination = Obj(name, sky, false);
            combination.AddComponent<Light>();
            return combination;
        }).ToArray();

        GameObject cameraObj = Root("Main Camera");
        cameraObj.tag = "MainCamera";
        cameraObj.transform.position = new Vector3(0f, 6f, -10f);
        cameraObj.AddComponent<Camera>();
        cameraObj.AddComponent<AudioListener>();
        cameraObj.AddComponent<KTCamera>().rotationTime = 3f;
        // The target stays empty here and is set once the player object exists further down.
        CameraLookAt lookAt = cameraObj.AddComponent<CameraLookAt>();
        lookAt.height = 4f;
        lookAt.distance = 8f;

        // The player waits inactive until the offline game starts; its online twin is a prefab.
        var magic = (fire: Ball("Fireball"), ice: Ball("Iceball"), plasma: Shot("PlasmaEffect"), poison: Shot("PoisonEffect"), super: Shot("SuperEffect"), propeller: Prefab("ElectricityPropeller").AddComponent<Propeller>());
        magic.propeller.lifeTime = 2f;
        GameObject playerObj = Obj("Player", Root("Players"), false);
        game.player = PlayerShape(playerObj, magic, game.spawnPoints);
        // The search includes inactive objects because the player and its Effects child are
        // inactive at this point. Without that flag, GetComponentInChildren would return null.
        game.effectsHandler = playerObj.GetComponentInChildren<EffectsHandler>(true);
        lookAt.target = playerObj.transform;
        // The online prefab gets the same shape plus a PhotonView, a minimap marker, a networked
        // health bar 2.4 above its origin and a name label at 2.8, just above the bar.
        GameObject onlinePlayer = Prefab("Player");
        PlayerShape(onlinePlayer, magic, game.spawnPoints);
        onlinePlayer.AddComponent<PhotonView>();
        onlinePlayer.AddComponent<MiniMapItemPlacer>();
        NetworkHealth health = onlinePlayer.AddComponent<NetworkHealth>();
        health.energyBar = Bar(onlinePlayer, 2.4f);
        NetworkCharacter character = onlinePlayer.AddComponent<NetworkCharacter>();
        character.nameText = Make<Text>("Name", onlinePlayer);
        character.nameText.transform.localPosition = new Vector3(0f, 2.8f, 0f);
        // The key is built from the skin name, giving "Wolf/Player" with the skin Build sets, so
        // CurrentSkin has to be set before BuildWorld runs.
        Resources.Register(game.CurrentSkin + "/Player", onlinePlayer);

        // Offline enemies: the generator places them ahead of the player and provokes those that come near.
        Enemy hyena = EnemyShape(Prefab("Hyena"), Constants.EnemyType.kEnemyHyena, 1f, 44, 40, 350, 60);
        hyena.gameObject.AddComponent<PhysicalIdleMovement>().changeDirectionTime = 4f;
        Enemy bear = EnemyShape(Prefab("Bear"), Constants.EnemyType.kEnemyBear, 1.3f, 88, 60, 300, 120);
        GameObject generatorObj = Root("EnemyGenerator");
        generatorObj.tag = "EnemyGeneratorTrigger";
        // A trigger sphere of radius 35 that SmoothFollow keeps on the player, so "near" means
        // within about 35 units of it.
        Sphere(generatorObj, 35f);
        generatorObj.AddComponent<SmoothFollow>().target = playerObj.transform;
        EnemyGenerator generator = generatorObj.AddComponent<EnemyGenerator>();
        // The generator keeps at most 5 enemies and places one every 8 seconds. These two prefabs
        // are also the ones the battle waves use below.
        generator.enemyPrefabs = new[] { hyena, bear };
        generator.maxEnemies = 5;
        generator.placementInterval = 8f;
        generator.placementDifference = 50f;
        // Placement can land on terrain or water, the two layers given to the ground and the lake
        // above.
        generator.enemyPlacementLayer = LayerMask.GetMask("Terrain", "Water");
        game.enemyGenerator = generator;

        GameObject bosses = Root("GiantBosses");
        game.giantBossesParent = bosses.transform;
        EnemyAttackNotification notification = bosses.AddComponent<EnemyAttackNotification>();
        notification.notification = Obj("BossAlert", bosses, false);
        notification.showDuration = 3f;
        // The two bosses stand in opposite corners, (180, 0, -180) and (-180, 0, 180), well inside
        // the walls at ±300. The spider is scale 3 with 400 health, 80 damage and 1000 reward. The
        // clan leader is scale 2 with 250 health and 600 reward.
        Enemy spider = EnemyShape(Place("GiantSpider", bosses, new Vector3(180f, 0f, -180f)), Constants.EnemyType.kEnemySpider, 3f, 400, 80, 300, 1000);
        // These are the same two flags OnlineEnemy sets on the networked enemies.
        spider.isColliderTriggerEnemy = true;
        spider.canColliderTriggerEnemyBeAttacked = true;
        EnemyBoss boss = spider.gameObject.AddComponent<EnemyBoss>();
        boss.bossCategory = Constants.BossCategory.kBossNormal;
        boss.bossType = Constants.EnemyBossType.kBossSpider;
        // Each boss gets its own AudioSource, which stays silent until something plays it.
        boss.bossSource = spider.gameObject.AddComponent<AudioSource>();
        boss.bossSource.playOnAwake = false;
        Enemy clanLeader = EnemyShape(Place("ClanLeader", bosses, new Vector3(-180f, 0f, 180f)), Constants.EnemyType.kEnemyClanLeader, 2f, 250, 60, 300, 600);
        clanLeader.isColliderTriggerEnemy = true;
        clanLeader.canColliderTriggerEnemyBeAttacked = true;
        EnemyClanBoss clan = clanLeader.gameObject.AddComponent<EnemyClanBoss>();
        clan.enemyClanNumber = 1;
        clan.bossSource = clanLeader.gameObject.AddComponent<AudioSource>();
        clan.bossSource.playOnAwake = false;

        // Magic finds, switched off in online games and battles.
        GameObject items = Root("MagicItems");
        game.magicItemsParent = items.transform;
        // Each find is a trigger sphere of radius 1.5, one unit above the ground and carrying its
        // tag. Its kind is set through the component that Pickup returns.
        Pickup<Book>("Book", items, new Vector3(60f, 1f, 60f), "Book").type = BookType.kOrange;
        Pickup<OtherMagicItem>("Cauldron", items, new Vector3(-60f, 1f, -100f), "OtherMagicItem").type = OtherMagicItemType.kCauldronBlue;
        Pickup<Chest>("Chest", items, new Vector3(120f, 1f, 40f), "Chest").type = ChestType.kChestGold;
        Pickup<Gem>("Gem", items, new Vector3(-140f, 1f, -20f), "Gem").type = GemType.kGemRed;
        Pickup<SurpriseObject>("Surprise", items, new Vector3(150f, 1f, 150f), "SurpriseObject");
        Pickup<WiseObject>("WiseCat", items, new Vector3(-30f, 1f, 110f), "WiseCat").tips = new[]
        {
            "Eat to keep your hunger bar full.",
            "Drink at the lake when you are thirsty.",
            "Call your family when enemies are near!"
        };
        // The nymph has a solid box, two units tall and resting on the ground, rather than a
        // trigger sphere.
        Nymph nymph = Place("Nymph", items, new Vector3(30f, 0f, -130f), "Nymph").AddComponent<Nymph>();
        Box(nymph.gameObject, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));
        nymph.type = PotionType.kRed;

        GameObject family = Root("Family");
        // Family numbers 1 and 2 tell the mate and the brother apart. The cub stands four units
        // from the mate, at (-66, 0, -140).
        FamilyShape(Place("Mate", family, new Vector3(-70f, 0f, -140f), "Family"), 1);
        FamilyShape(Place("Brother", family, new Vector3(140f, 0f, 100f), "Family"), 2);
        Cub cub = Place("Cub", family, new Vector3(-66f, 0f, -140f)).AddComponent<Cub>();
        // Model's out parameter returns the body renderer, which becomes the cub's only listed
        // renderer.
        Model(cub.gameObject, out SkinnedMeshRenderer cubSkin);
        cub.meshRenderers = new[] { cubSkin };

        GameObject surprisePoints = Root("SurprisePoints");
        game.surpriseObjectController = surprisePoints.AddComponent<SurpriseObjectController>();
        game.surpriseObjectController.startingMagicType = MagicType.kFireball;
        for (int i = 0; i < 6; i++)
        {
            // Six inactive points on a circle of radius 70 around the origin, at 30°, 90° and so
            // on up to 330°. For example, i = 0 gives about (35, 0, 60.6).
            Place("SurprisePoint" + (i + 1), surprisePoints, Quaternion.Euler(0f, 60f * i + 30f, 0f) * new Vector3(0f, 0f, 70f), "Untagged", false).AddComponent<ParticleSystem>();
        }

        // Twelve battle levels, each a few waves that grow with the level.
        BattlesController battles = Make<BattlesController>("BattlesController", Root("Battles"));
        battles.maxTimerDuration = 150;
        battles.enemiesInComingClip = Clip("Enemies-Incoming");
        battles.outOfTimeClip = Clip("Out-Of-Time");
        battles.youWonClip = Clip("You-Won");
        battles.youLostClip = Clip("You-Lost");
        // The three tables are read by level index 0 to 11, so each one needs twelve entries.
        int[] hyenas = { 2, 3, 2, 3, 4, 3, 4, 4, 4, 5, 4, 4 };
        int[] bears = { 0, 0, 1, 1, 1, 2, 2, 2, 2, 1, 2, 2 };
        int[] waves = { 1, 1, 2, 2, 2, 2, 3, 3, 4, 4, 4, 5 };
        // Every wave of a level holds the same enemies, and a zero count is filtered out. Level 0
        // is one wave of 2 hyenas, level 2 is two waves of 2 hyenas and 1 bear, and level 11 is
        // five waves of 4 hyenas and 2 bears.
        battles.waveGroups = Enumerable.Range(0, 12).Select(level => new WaveGroup
        {
            waves = Enumerable.Range(0, waves[level]).Select(wave => new WaveData
            {
                enemyDatas = new[] { new EnemyData { prefab = hyena, maxCount = hyenas[level] }, new EnemyData { prefab = bear, maxCount = bears[level] } }
                    .Where(data => data.maxCount > 0).ToArray()
            }).ToArray()
        }).ToArray();

        // The food parent holding the four mushrooms is passed on, so the online food setup works
        // on the same objects.
        BuildOnline(food.transform);
    }

    /// <summary>Matchmaking with its popup, the online enemies and the food the players share.</summary>
    static void BuildOnline(Transform food)
    {
        // Energy Bar Toolkit's panel, which draws the bars in the world; leaving a room switches it off.
        Root("MadPanel").AddComponent<MadPanel>();
        GameObject online = Root("Online");
        // The popup starts inactive. Its close and leave buttons share one handler.
        MatchMakerPopup popup = Make<MatchMakerPopup>("MatchMakerPopup", online, false);
        popup.timerDuration = 60f;
        popup.messageText = Make<Text>("messageText", popup);
        popup.timerText = Make<Text>("timerText", popup);
        popup.closeButton = Button("closeButton", popup, popup.OnCloseButtonPressed);
        popup.leaveButton = Button("leaveButton", popup, popup.OnCloseButtonPressed);
        // The match maker has to exist before the refresh button is made, because that button is
        // bound to this instance's ConnectToServer.
        PhotonMatchMaker matchMaker = online.AddComponent<PhotonMatchMaker>();
        matchMaker.matchMakerPopup = popup;
        popup.refreshButton = Button("refreshButton", popup, matchMaker.ConnectToServer);
        matchMaker.logText = Make<Text>("logText", online);

        NetworkEnemyGenerator enemies = online.AddComponent<NetworkEnemyGenerator>();
        // Online games keep at most two normal enemies and have one giant spawn point at z = 150,
        // with a nearer one at z = 90.
        enemies.maxNormalEnemies = 2;
        enemies.giantSpawnPoints = new[] { Place("GiantSpawnPoint1", online, new Vector3(0f, 0f, 150f)).transform };
        enemies.giantSpawnNearerPoints = new[] { Place("GiantSpawnNearerPoint1", online, new Vector3(0f, 0f, 90f)).transform };
        // Enemy_1 and Enemy_2 use the offline hyena and bear values. Giant_1 is a weaker spider
        // than the offline boss, with scale 2.5, 300 health and 800 reward.
        Resources.Register("NormalEnemies/Enemy_1", OnlineEnemy(EnemyShape(Prefab("Enemy_1"), Constants.EnemyType.kEnemyHyena, 1f, 44, 40, 350, 60)));
        Resources.Register("NormalEnemies/Enemy_2", OnlineEnemy(EnemyShape(Prefab("Enemy_2"), Constants.EnemyType.kEnemyBear, 1.3f, 88, 60, 300, 120)));
        Resources.Register("GiantBosses/Giant_1", OnlineEnemy(EnemyShape(Prefab("Giant_1"), Constants.EnemyType.kEnemySpider, 2.5f, 300, 80, 300, 800)));
        // Online food uses the same parent that holds the offline mushrooms.
        online.AddComponent<NetworkFoodConfigurer>().foodItemsParent = food;
    }

    /// <summary>
    /// The player's shape, shared by the scene's offline player and the online prefab: body,
    /// model with its clip table, anchors, attack and follow triggers, effects and spells.
    /// </summary>
    static KTPlayer PlayerShape(GameObject go, (MagicBall fire, MagicBall ice, ShootParticleEffect plasma, ShootParticleEffect poison, ShootParticleEffect super, Propeller propeller) magic, PlayerSpawnPoint[] spawnPoints)
    {
        // The Player layer is one of the layers in the enemies' line-cast mask.
        go.tag = "Player";
        go.layer = LayerMask.NameToLayer("Player");
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.mass = 40f;
        // Freezing rotation stops physics from tipping the body over. The box is centred at 0.8
        // and 1.6 high, so its bottom sits at y = 0.
        body.constraints = RigidbodyConstraints.FreezeRotation;
        Box(go, new Vector3(0f, 0.8f, 0f), new Vector3(1.2f, 1.6f, 2.4f));
        Animator animator = Model(go, out SkinnedMeshRenderer skin);
        GameObject model = animator.gameObject;
        // The model gets its own box, slightly smaller than the root's.
        Box(model, new Vector3(0f, 0.8f, 0f), new Vector3(1f, 1.4f, 2.2f));
        // Attack and Dead are set again after Model's plain versions, now with events. Each
        // Complete event sits at the clip's end time, and both attacks throw halfway, at 0.4 of
        // 0.8 seconds.
        animator.SetClip("Attack", 0.8f, Event(0.4f, "Throw"), Event(0.8f, "AttackComplete"));
        animator.SetClip("Attack2", 0.8f, Event(0.4f, "Throw"), Event(0.8f, "AttackComplete"));
        animator.SetClip("Jump", 0.8f, Event(0.8f, "JumpComplete"));
        animator.SetClip("Eat", 1.5f, Event(1.5f, "EatComplete"));
        animator.SetClip("Howl", 2f, Event(2f, "HowlComplete"));
        animator.SetClip("Dead", 1.5f, Event(1.5f, "DeathComplete"));
        animator.SetClip("BreathFire", 1.5f, Event(1.5f, "FireBreathComplete"));
        animator.SetClip("GotHit", 0.5f);
        animator.SetClip("InAir", 1f);
        animator.SetClip("JumpAndPlay", 2f);
        // These bool flags are added alongside the two float speed parameters that Model adds.
        foreach (string flag in new[] { "IsInWater", "IsInAir", "IsDead" })
        {
            animator.AddParameter(flag, AnimatorControllerParameterType.Bool);
        }
        model.AddComponent<PlayerModel>();
        // Two triggers centred at body height, an attack check of radius 3 and a follow trigger of
        // radius 4.
        Sphere(Place("AttackCheck", go, new Vector3(0f, 0.8f, 0f), "AttackCheckCollider"), 3f);
        Sphere(Place("FollowCollider", go, new Vector3(0f, 0.8f, 0f), "WorkerFollowCollider"), 4f);

        KTPlayer player = go.AddComponent<KTPlayer>();
        player.model = model;
        player.myRenderer = new Renderer[] { skin };
        // Index 1 is the second of Model's two materials, the tattoo one.
        player.tatooMatIndex = 1;
        // The hand, face and food pickup anchors hang on the model and move with it. The food
        // drop, home and hit target anchors hang on the root.
        player.throwHandTransform = Place("ThrowHand", model, new Vector3(0f, 1.2f, 1.2f)).transform;
        player.faceTransform = Place("Face", model, new Vector3(0f, 1.3f, 1.3f)).transform;
        player.foodPickupLocation = Place("FoodPickup", model, new Vector3(0f, 1.1f, 1.4f)).transform;
        player.foodDropLocation = Place("FoodDrop", go, new Vector3(0f, 0.2f, 2.5f)).transform;
        player.homeTransform = Place("Home", go, new Vector3(0f, 0f, -3f)).transform;
        player.effectHitTarget = Place("EffectHitTarget", go, new Vector3(0f, 1f, 0f));
        player.breathFireObj = Obj("BreathFire", model, false);
        // Each call makes a new Standard-shader material, so the offline player and the online
        // prefab each have their own.
        player.invincibilityMat = new Material(Shader.Find("Standard")) { name = "Invincibility" };
        player.fireballPrefab = magic.fire;
        player.iceballPrefab = magic.ice;
        player.plasmaEffectPrefab = magic.plasma;
        player.poisonEffectPrefab = magic.poison;
        player.superEffectTransform = magic.super;
        // The terrain mask includes water. The online mask adds the OnlineEnemy layer to the Enemy
        // layer.
        player.terrainLayer = LayerMask.GetMask("Terrain", "Water");
        player.enemyLayer = LayerMask.GetMask("Enemy");
        player.onlineEnemyLayer = LayerMask.GetMask("Enemy", "OnlineEnemy");
        player.attackRadius = 5f;
        player.sphereRadius = 30f;
        player.minYPos = -0.5f;
        player.spawnPoints = spawnPoints;

        EffectsHandler effects = Make<EffectsHandler>("Effects", go);
        // Rain, snow, thunderbolt and heart get an AudioSource. The floor, smoke and launch
        // effects have none.
        effects.rainEffects = new[] { Effect("Rain", effects, true) };
        effects.snowEffects = new[] { Effect("Snow", effects, true) };
        // This only works because Rain was made with withSound true. Otherwise GetComponent would
        // return null.
        effects.rainEffects[0].GetComponent<AudioSource>().loop = true;
        effects.thunderboltEffect = Effect("Thunderbolt", effects, true);
        effects.heartEffect = Effect("Heart", effects, true);
        effects.floorEffect = Effect("Floor", effects, false);
        effects.smokeEffect = Effect("FeetSmoke", effects, false);
        effects.plasmaLaunchEffect = Effect("PlasmaLaunch", effects, false);
        effects.poisonLaunchEffect = Effect("PoisonLaunch", effects, false);
        effects.superLaunchEffects = Enumerable.Range(1, 3).Select(i => Effect("SuperLaunch" + i, effects, false)).ToArray();
        effects.electricityPropellerPrefab = magic.propeller;
        effects.canSnow = true;
        effects.firstRainTime = 3f;
        effects.otherRainTime = 6f;
        effects.rainDurationInMinutes = 1.5f;
        effects.firstSnowTime = 5f;
        effects.otherSnowTime = 8f;
        effects.snowDurationInMinutes = 1f;

        // These components are added last, after every field of the player and its effects has
        // been filled.
        go.AddComponent<PlayerActions>();
        go.AddComponent<OfflinePlayerController>();
        return player;
    }

    /// <summary>An enemy's shape: body, model with Idle/Run/Attack/Dead clips, health bar and values.</summary>
    static Enemy EnemyShape(GameObject go, Constants.EnemyType type, float scale, int health, int damage, int speed, int reward)
    {
        go.layer = LayerMask.NameToLayer("Enemy");
        // Scale sets both size and mass, with mass equal to 30 × scale, so the bear at 1.3 weighs
        // 39 and the spider at 3 weighs 90.
        go.transform.localScale = Vector3.one * scale;
        go.AddComponent<Rigidbody>().mass = 30f * scale;
        // This is the same box as the player's, and it grows with the transform's scale.
        Box(go, new Vector3(0f, 0.8f, 0f), new Vector3(1.2f, 1.6f, 2.4f));
        Animator animator = Model(go, out SkinnedMeshRenderer skin);
        go.AddComponent<EnemyEatTransform>();
        Enemy enemy = go.AddComponent<Enemy>();
        enemy.type = type;
        enemy.model = animator.gameObject;
        // The line-cast end sits 2.5 ahead at body height. The target mask covers terrain, enemies
        // and the player.
        enemy.lineCastEnd = Place("LineCastEnd", go, new Vector3(0f, 0.8f, 2.5f)).transform;
        // The bar sits 2.2 above the origin in local space, so it rises with the enemy's scale.
        enemy.energyBar = Bar(go, 2.2f);
        enemy.bloodEffect = Obj("Blood", go, false);
        enemy.dieEffect = Obj("DieEffect", go, false);
        enemy.linecastTargetLayer = LayerMask.GetMask("Terrain", "Enemy", "Player");
        enemy.maxHealth = health;
        enemy.damageValue = damage;
        enemy.speed = speed;
        enemy.rewardValue = reward;
        enemy.canAttack = true;
        // Clip names are built from the object's name plus "-Attack" or "-Death".
        enemy.attackClip = Clip(go.name + "-Attack");
        enemy.deathClip = Clip(go.name + "-Death");
        return enemy;
    }

    /// <summary>The online copy of an enemy: networked, and set up by its own Start.</summary>
    static GameObject OnlineEnemy(Enemy enemy)
    {
        // The enemy object itself is returned, so it can be registered under its path.
        enemy.isColliderTriggerEnemy = true;
        enemy.canColliderTriggerEnemyBeAttacked = true;
        enemy.gameObject.AddComponent<PhotonView>();
        enemy.gameObject.AddComponent<NetworkEnemy>();
        return enemy.gameObject;
    }

    /// <summary>A family member waiting to be found.</summary>
    static void FamilyShape(GameObject go, int familyNumber)
    {
        // Family members weigh 30, against the player's 40, and also cannot rotate.
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.mass = 30f;
        body.constraints = RigidbodyConstraints.FreezeRotation;
        Box(go, new Vector3(0f, 0.8f, 0f), new Vector3(1.2f, 1.6f, 2.4f));
        Animator animator = Model(go, out SkinnedMeshRenderer skin);
        animator.SetClip("Howl", 2f);
        FamilyMember member = go.AddComponent<FamilyMember>();
        member.model = animator.gameObject;
        member.meshRenderers = new[] { skin };
        member.speakSource = go.AddComponent<AudioSource>();
        member.speakSource.playOnAwake = false;
        member.familyNumber = familyNumber;
        member.speed = 300f;
        member.ignoreDirectionDelay = 1f;
        member.isHelpful = true;
        member.canFly = false;
    }

    /// <summary>The "Model" child: a body renderer (skin and tattoo materials) and its Animator.</summary>
    static Animator Model(GameObject owner, out SkinnedMeshRenderer skin)
    {
        GameObject model = Obj("Model", owner);
        skin = Make<SkinnedMeshRenderer>("Body", model);
        // Two Standard materials, the body at index 0 and the tattoo at index 1.
        skin.materials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
        Animator animator = model.AddComponent<Animator>();
        // Every model gets these four clips and two float parameters. Callers add their own clips
        // and flags on top.
        animator.SetClip("Idle", 1f);
        animator.SetClip("Run", 0.8f);
        animator.SetClip("Attack", 1f);
        animator.SetClip("Dead", 1.5f);
        animator.AddParameter("SpeedX", AnimatorControllerParameterType.Float);
        animator.AddParameter("SpeedY", AnimatorControllerParameterType.Float);
        return animator;
    }

    static EnergyBar Bar(GameObject owner, float height)
    {
        // The bar is placed at the given height in the owner's local space and drawn by
        // FilledRendererUGUI.
        EnergyBar bar = Make<EnergyBar>("EnergyBar", owner);
        bar.transform.localPosition = new Vector3(0f, height, 0f);
        bar.gameObject.AddComponent<FilledRendererUGUI>();
        return bar;
    }

    static MagicBall Ball(string name)
    {
        GameObject go = Prefab(name);
        // A kinematic body with a disabled collider, so the ball starts with no physics contact.
        // The bounciness of 0.5 applies once the collider is enabled.
        go.AddComponent<Rigidbody>().isKinematic = true;
        BoxCollider box = Box(go, Vector3.zero, Vector3.one * 0.6f);
        box.enabled = false;
        box.material = new PhysicMaterial { bounciness = 0.5f };
        MagicBall ball = go.AddComponent<MagicBall>();
        // The flame child starts active and the explosion child starts inactive.
        ball.fireballEffect = Obj("Flame", go);
        ball.explosionEffect = Obj("Explosion", go, false);
        go.AddComponent<AudioSource>();
        return ball;
    }

    static ShootParticleEffect Shot(string name)
    {
        GameObject go = Prefab(name);
        // A trigger sphere of radius 1 for the shot's hits.
        Sphere(go, 1f);
        ShootParticleEffect shot = go.AddComponent<ShootParticleEffect>();
        shot.effectChildTransform = Obj("Particles", go).transform;
        // The explosion is a separate prefab named after the shot plus "Explosion", such as
        // "PlasmaEffectExplosion", and carries destroyMe with a 2-second timer.
        shot.explosionEffect = Prefab(name + "Explosion");
        shot.explosionEffect.AddComponent<destroyMe>().deathtimer = 2f;
        go.AddComponent<AudioSource>();
        return shot;
    }

    static GameObject Effect(string name, Component parent, bool withSound)
    {
        // Effects start inactive, and only those made with withSound get an AudioSource.
        GameObject effect = Obj(name, parent, false);
        if (withSound)
        {
            effect.AddComponent<AudioSource>();
        }
        return effect;
    }

    static T Pickup<T>(string name, GameObject parent, Vector3 position, string tag) where T : Component
    {
        GameObject go = Place(name, parent, position, tag);
        Sphere(go, 1.5f);
        // Returns the added component so the caller can set its kind on the same line.
        return go.AddComponent<T>();
    }

    static GameObject Place(string name, GameObject parent, Vector3 position, string tag = "Untagged", bool active = true)
    {
        GameObject go = Obj(name, parent, active);
        // The position is local, so it is relative to the parent.
        go.transform.localPosition = position;
        go.tag = tag;
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        // The box is solid unless trigger is passed as true.
        box.isTrigger = trigger;
        return box;
    }

    static SphereCollider Sphere(GameObject go, float radius)
    {
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.radius = radius;
        // Sphere colliders here are always triggers, so pickups, spawn and check spheres never
        // block movement.
        sphere.isTrigger = true;
        return sphere;
    }

    /// <summary>A sound asset of the scene that has no file under Resources/.</summary>
    static AudioClip Clip(string name)
    {
        // A two-second voice line, as the imported clip would be.
        return AudioClip.Create(name, 88200, 1, 44100, false);
    }
}
