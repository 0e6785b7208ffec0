/*
 * Pools AI characters, places them on the field and tracks which ones are active. Spawn requests
 * add to a shared counter that one coroutine works through, placing at most one character per
 * frame at a random position outside the camera's LOD. Returning a character removes it from the
 * field list and lowers the player count, and in online mode it queues a replacement. ReturnAll
 * stops spawning and pools everything without the per-character respawn.
 */
using DalraVo.Ranking;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIManager : Pool<AICharacter> {
    private static AIManager instance;

    private bool spawning;
    private int spawnCount;
    private List<AICharacter> aiOnField;
    private Coroutine spawnRoutine;

    public Action SpawnCompleted;

    public static AIManager Instance { get { return instance; } }
    public int aiCountOnField { get { return aiOnField.Count; } }

    private void Awake() {
        if (instance == null) { instance = this; } else { Destroy(gameObject); }

        aiOnField = new List<AICharacter>();
        SetInitialPosition(Utilities.v3_one * -2000);

        // The pool is pre-filled with one character per configured AI slot.
        Warm(Values.Instance.AiCount);
    }  

    public override void ReturnItem(AICharacter item) {
        // The entry is matched by character Index rather than by reference.
        for (int i = 0; i < aiOnField.Count; i++) {
            if (aiOnField[i].Index == item.Index) {
                aiOnField.RemoveAt(i);
                break;
            }
        }

        item.gameObject.SetActive(false);
        item.position = initialPosition;
        item.rigidbody.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        item.IndexInField = 0;

        base.ReturnItem(item);
        GameManager.Instance.PlayerCount -= 1;

        // Online mode keeps the field full by queueing a replacement for each character that
        // leaves.
        if (GameManager.Instance.Mode == GameMode.Online) { Spawn(1); }
    }

    public void ReturnAll() {
        if (spawning) {
            if (spawnRoutine != null) {
                StopCoroutine(spawnRoutine);
                spawnRoutine = null;
            }
            spawnCount = 0;
            spawning = false;
        }

        for (int i = 0; i < aiOnField.Count; i++) {
            // Kill skips Die, so AIManager.ReturnItem is not called. The list is not changed
            // mid-loop, and no player-count change or respawn happens.
            aiOnField[i].Kill();
            aiOnField[i].gameObject.SetActive(false);
            aiOnField[i].position = initialPosition;
            base.ReturnItem(aiOnField[i]);
        }
        aiOnField.Clear();

    }

    public void Spawn(int count) {
        spawnCount += count;
        // A running routine keeps looping while spawnCount is above zero, so adding to the count
        // is enough. spawning is set before the first yield, so it is already true when
        // StartCoroutine returns.
        if (!spawning) {
            spawnRoutine = StartCoroutine(SpawnRoutine(() => {
                if (SpawnCompleted != null) {
                    SpawnCompleted();
                }
            }));
        }
    }

    private IEnumerator SpawnRoutine(Action onComplete) {
        spawning = true;

        while (spawnCount > 0) {
            int i = 0;

            Vector3 pos;
            bool onscreen;

            // Up to ten random positions are tried to find one off-screen. If all are visible,
            // this frame places nothing and the loop retries next frame.
            do {
                i++;
                pos = GameManager.Instance.GetRandomPosition(4);
                onscreen = FollowingCamera.Instance.IsInsideOfLOD(pos);
            } while (i < 10 && onscreen);

            if (!onscreen) {
                AICharacter item = GetItem();

                // When the pool is empty, the count is kept and placement is retried next frame.
                if (item != null) {
                    spawnCount -= 1;
                    PutCharactertoField(item, pos);
                }
            }

            yield return null;
        }

        spawning = false;
        if (onComplete != null) { onComplete(); }
    }

    private void PutCharactertoField(AICharacter character, Vector3 pos) {
        character.gameObject.SetActive(true);
        character.Initialize(pos, Values.Instance.names[UnityEngine.Random.Range(0, Values.Instance.names.Length)]
                                    , SkinStoreManager.Instance.GetRandomSkin(), RankingManager.Instance.GetRankWithID(RankingManager.Instance.GetRankID4Ai(Values.Instance.AiCount)).rankBadge);

        // The new character's field index is the list position it is about to occupy.
        character.IndexInField = aiOnField.Count;
        aiOnField.Add(character);
        GameManager.Instance.PlayerCount += 1;
    }

    public Character GetAiFromField() {
        // Throws when no AI is on the field.
        return aiOnField[0];
    }

    private void UpdateFieldIndexes() {
        for (int i = 0; i < aiOnField.Count; i++) {
            aiOnField[i].IndexInField = i;
        }
    }
}
