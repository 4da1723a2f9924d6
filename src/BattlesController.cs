/*
 * Runs a timed battle level. Init picks the level's wave group, shows a kill list, starts looping
 * music and waits for the camera's rotation event. That event starts a one-second countdown and
 * the first wave, and each wave spawns enemies around the player and schedules the next wave 15
 * seconds later. Deaths are counted against the total built for the starting message. Reaching
 * that total awards currency and three stars; if the timer hits zero first, SliderEmpty is called
 * on the shared controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One wave; each entry spawns its prefab maxCount times.
/// </summary>
[Serializable]
public class WaveData
{
    public EnemyData[] enemyDatas;
}

/// <summary>
/// All waves of one level. waveGroups is indexed by level number minus one.
/// </summary>
[Serializable]
public class WaveGroup
{
    public WaveData[] waves;
}

public class BattlesController : MonoBehaviour
{
    [HideInInspector]
    public WaveGroup[] waveGroups;
    /// <summary>
    /// Remaining seconds, decremented in place by DecreaseTimer; Init only displays the current
    /// value.
    /// </summary>
    public int maxTimerDuration = 150;
    /// <summary>
    /// Level given to the latest Init call; ShowGameWon saves three stars under it.
    /// </summary>
    public static int lastLevelNumber;

    public AudioClip enemiesInComingClip;
    public AudioClip outOfTimeClip;
    public AudioClip youWonClip;
    public AudioClip youLostClip;

    public const int awardValue = 4000;

    AudioSource backgroundSource;

    private WaveGroup currentWaveGroup;
    private int currentWaveIndex;
    private int enemyKillCount;
    private int totalEnemiesToKill;

    private void OnDestroy()
    {
        // Unsubscribing keeps the camera from calling back into a destroyed object. CancelInvoke
        // then stops the timer and any pending wave.
        if (Camera.main && Camera.main.GetComponent<KTCamera>())
        {
            Camera.main.GetComponent<KTCamera>().onCameraRotationComplete -= CameraRotationComplete;
        }

        CancelInvoke();
    }

    private void CameraRotationComplete()
    {
        // The timer first ticks one second after the rotation ends and then once every second.
        InvokeRepeating("DecreaseTimer", 1.0f, 1.0f);
        StartWave();
    }

    private void DecreaseTimer()
    {
        maxTimerDuration--;
        // The timer is clamped at 0, and cancelling all invokes here also stops any further waves.
        if (maxTimerDuration <= 0)
        {
            maxTimerDuration = 0;
            CancelInvoke();
            GameController.SharedController().SliderEmpty();
        }

        SetTimerText();
    }

    private void SetTimerText()
    {
        // For example, 150 seconds displays as 02:30; whole hours are not shown.
        TimeSpan t = TimeSpan.FromSeconds(maxTimerDuration);
        GameController.SharedController().uiController.uIHandler.gameUI.timeText.text = t.Minutes.ToString("D2") + ":" + t.Seconds.ToString("D2");
    }

    private void PlayTempSource(AudioClip clip)
    {
        AudioSource source = GetAudioSource(clip, Controller.GetSFXValue());
        source.Play();
        // Destroys only the added AudioSource component, once the clip's length has elapsed.
        Destroy(source, source.clip.length);
    }

    private AudioSource GetAudioSource(AudioClip clip, float volume = 0.75f)
    {
        // Each call adds a new AudioSource to the main camera's object.
        AudioSource source = Camera.main.gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.playOnAwake = false;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.loop = false;
        source.volume = volume;
        return source;
    }

    /// <summary>
    /// Running enemy total per display name, used to build the starting message.
    /// </summary>
    class EnemyCollection
    {
        public string name;

        public EnemyCollection(string name)
        {
            this.name = name;
            Count = 0;
        }

        public int Count { get; private set; }

        public void IncrementCount(int incCount)
        {
            Count += incCount;
        }
    }

    /// <summary>
    /// Searches linearly by name and returns null when the name is absent, so the caller adds a new
    /// entry.
    /// </summary>
    EnemyCollection GetExistingEnemyCollection(List<EnemyCollection> collections, string enemyName)
    {
        EnemyCollection enemyCollection = null;
        for (int i = 0; i < collections.Count; i++)
        {
            if (collections[i].name == enemyName)
            {
                enemyCollection = collections[i];
                break;
            }
        }
        return enemyCollection;
    }

    /// <summary>
    /// Also adds each count to totalEnemiesToKill, the win threshold that OnEnemyDeath checks. The
    /// total covers every wave of the level, not just one.
    /// </summary>
    string GetStartingMessage()
    {
        string message = "Kill";

        List<EnemyCollection> collections = new List<EnemyCollection>();

        for (int i = 0; i < currentWaveGroup.waves.Length; i++)
        {
            for (int j = 0; j < currentWaveGroup.waves[i].enemyDatas.Length; j++)
            {
                EnemyData enemyData = currentWaveGroup.waves[i].enemyDatas[j];
                // Removing "Boss" and "Giant" lets variants merge with their base enemy, so
                // GiantTroll and Troll share one line.
                string enemyName = enemyData.prefab.name.Replace("Boss", string.Empty);
                enemyName = enemyName.Replace("Giant", string.Empty);

                EnemyCollection collection = GetExistingEnemyCollection(collections, enemyName);
                if (collection == null)
                {
                    collection = new EnemyCollection(enemyName);
                    collections.Add(collection);
                }

                collection.IncrementCount(enemyData.maxCount);
            }
        }

        for (int i = 0; i < collections.Count; i++)
        {
            EnemyCollection collection = collections[i];

            // Plural suffix: none for a count of 1, "es" after a trailing s, otherwise "s".
            string extension = "s";
            if (collection.Count == 1)
            {
                extension = string.Empty;
            }
            else if (collection.name[collection.name.Length - 1].Equals('s'))
            {
                extension = "es";
            }

            message += "\n" + collection.Count + " " + ToSentence(collection.name) + extension;
            totalEnemiesToKill += collection.Count;
        }

        return message;
    }

    string ToSentence(string input)
    {
        // Inserts a space before each capital except the first character, so FireGolem becomes
        // Fire Golem.
        return new String(input.SelectMany((c, i) => i > 0 && Char.IsUpper(c) ? new char[] { ' ', c } : new char[] { c }).ToArray());
    }

    float GetAddValue()
    {
        // The integer Range excludes its maximum, so the result lies between 15 and 24.
        float value = 10.0f;
        value += UnityEngine.Random.Range(5, 15);
        return value;
    }

    void OnEnemyDeath(Enemy enemy)
    {
        // Unsubscribing first means a repeated death event from the same enemy is not counted
        // again.
        enemy.onDeath -= OnEnemyDeath;
        enemyKillCount++;
        if (enemyKillCount >= totalEnemiesToKill)
        {
            ShowGameWon();
        }
    }

    void ShowGameWon()
    {
        Controller.UpdateCurrency(awardValue);
        GameController.SharedController().UpdateData(awardValue, Constants.EnemyType.kEnemyNone, Constants.ExtraType.kExtraNone);
        GameController.SharedController().ShowBattlesGameWon();
        PlayTempSource(youWonClip);
        BattleButton.SetStars(lastLevelNumber, 3);
        // Stops the countdown and any pending wave.
        CancelInvoke();
    }

    private void StartWave()
    {
        // Once every wave has spawned, nothing happens and no further wave is scheduled.
        if (currentWaveIndex < currentWaveGroup.waves.Length)
        {
            GameController.SharedController().ShowMessage("Enemy Incoming", 3.0f);

            PlayTempSource(enemiesInComingClip);

            // Six lateral offsets behind the player in its local space, shuffled for each wave;
            // posIndex moves to the next offset for every spawned enemy.
            Vector3[] positions = new Vector3[] { new Vector3(0.2f, 0, -1), new Vector3(-0.2f, 0, -1), new Vector3(0.4f, 0, -1), new Vector3(-0.4f, 0, -1), new Vector3(0.6f, 0, -1), new Vector3(-0.6f, 0, -1) };

            System.Random rnd = new System.Random();
            positions = positions.OrderBy(x => rnd.Next()).ToArray();

            int posIndex = 0;

            for (int i = 0; i < currentWaveGroup.waves[currentWaveIndex].enemyDatas.Length; i++)
            {
                Enemy prefab = currentWaveGroup.waves[currentWaveIndex].enemyDatas[i].prefab;

                for (int j = 0; j < currentWaveGroup.waves[currentWaveIndex].enemyDatas[i].maxCount; j++)
                {
                    Enemy enemy = Instantiate<Enemy>(prefab, transform.parent);
                    enemy.transform.localScale = prefab.transform.localScale;
                    // The offset is scaled and converted from player space to world space. For
                    // example, (0.2, 0, -1) times 20 gives (4, 0, -20) before the transform is
                    // applied.
                    Vector3 pos = GameController.SharedController().player.transform.TransformPoint(positions[posIndex] * GetAddValue());
                    // Height is fixed at 200 in world space, whatever the player's height.
                    pos.y = 200;
                    enemy.transform.position = pos;
                    enemy.isColliderTriggerEnemy = true;
                    enemy.canColliderTriggerEnemyBeAttacked = true;
                    enemy.Provoked(GameController.SharedController().player.GetComponent<KTPlayer>(), true);
                    enemy.onDeath += OnEnemyDeath;
                    // Reparented after setup to the parent of this object's root.
                    enemy.transform.parent = transform.root.parent;
                    posIndex++;
                }
            }

            float duration = 15.0f;
            // Calls StartWave by name again until the waves run out; CancelInvoke stops this
            // chain.
            Invoke("StartWave", duration);
            currentWaveIndex++;
        }
    }

    public void Init(int levelNumber)
    {
        lastLevelNumber = levelNumber;

        // levelNumber is 1-based, so 0 or any value above waveGroups.Length throws.
        currentWaveGroup = waveGroups[levelNumber - 1];
        currentWaveIndex = 0;

        GameController.SharedController().uiController.uIHandler.menuUI.mainPageUI.OnStartBattlesGamePressed();

        GameController.SharedController().giantBossesParent.gameObject.SetActive(false);
        GameController.SharedController().magicItemsParent.gameObject.SetActive(false);

        // Must run before any wave spawns, because it also sets the kill total.
        GameController.SharedController().ShowMessage(GetStartingMessage(), 4.0f);

        // Waves and the timer start only once the camera reports that its rotation is complete.
        Camera.main.GetComponent<KTCamera>().onCameraRotationComplete += CameraRotationComplete;

        GameController.SharedController().soundManager.StopBackgroundMusic();

        var clip = Resources.Load<AudioClip>("Sounds/Battle-Arena-Music1");
        backgroundSource = GetAudioSource(clip, Controller.GetMusicValue());
        // Stopping, setting loop and then playing restarts the music from the beginning as a loop.
        backgroundSource.Stop();
        backgroundSource.loop = true;
        backgroundSource.Play();

        SetTimerText();
    }

    public void PlayOutOfTimeSound()
    {
        PlayTempSource(outOfTimeClip);
    }

    public void PlayLostSound()
    {
        PlayTempSource(youLostClip);
    }

    public void GameOver()
    {
        // Stops the timer and pending waves without awarding anything.
        CancelInvoke();
    }
}
