/*
 * A debug state that draws a menu of test buttons and batch-processes PNG files through
 * PW_LevelProcessing. The Compute buttons fill fileToCompute. OnGUI starts one processing at a
 * time from that queue and shows its progress. Update drives the processing each frame. When the
 * processing ends, Update moves the result aside and clears levelProcessing so that OnGUI takes
 * the next file. The single level field is shared by every file in a batch and is created on the
 * first Compute.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Firebase.Analytics;

public class StateDebug : StateProcess
{
    private PW_Level level;
    private PW_LevelProcessing levelProcessing;
    private Queue<string> fileToCompute = new Queue<string>();

    /// <summary>
    /// Resets the current processing and level but leaves any queued file paths in place.
    /// </summary>
    public override void Init()
    {
        levelProcessing = null;
        level = null;
    }

    public void Update()
    {
        if (levelProcessing != null)
        {
            // Compute is called once per frame while a file is being processed, alongside OnGUI's
            // progress display.
            levelProcessing.Compute();
            if (levelProcessing.step == PW_LevelProcessing.STEP.DONE || levelProcessing.step == PW_LevelProcessing.STEP.ERROR)
            {
                // Relies on the level having at least one page by the time processing reaches DONE
                // or ERROR; the newest page's screen is tinted white and moved 500 units down.
                PW_Page page = level.pages[level.pages.Count - 1];
                GameObject screen = page.screen;
                screen.GetComponent<Renderer>().material.color = Color.white;
                screen.transform.Translate(Vector3.down * 500.0f);
                // Clearing this lets OnGUI dequeue the next file on its next call.
                levelProcessing = null;
            }
        }
    }

    public override void Exit()
    {
    }

    public void OnGUI()
    {
        if (levelProcessing == null)
        {
            // The menu is shown only when nothing is running and no files are waiting.
            if (fileToCompute == null || fileToCompute.Count == 0)
            {
                int y = 50;
                // Each button is placed 35 below the previous one, starting at y 85.
                if (GUI.Button(Game.MyRect(400.0f, y += 35, 100.0f, 30.0f), "Testing Triangle"))
                {
                    Point2D A = new Point2D(1.7190f, 51.8321f);
                    Point2D B = new Point2D(3.7243f, 50.7764f);
                    Point2D C = new Point2D(4.7646f, 48.6848f);
                    Point2D PA = new Point2D(1.0f, 0.0f);
                    // The point (1, 0) lies far below the triangle, so a true result is logged as
                    // an error.
                    if (PA.PointInTriangle(A, B, C))
                        Debug.Log("Error: detecetd IN");
                    else
                        Debug.Log("Point2D OK");


                    Point3D A3 = new Point3D(0.0f, new Vector3(1.7190f, 51.8321f, 0.0f));
                    Point3D B3 = new Point3D(0.0f, new Vector3(3.7243f, 50.7764f, 0.0f));
                    Point3D C3 = new Point3D(0.0f, new Vector3(4.7646f, 48.6848f, 0.0f));
                    Point3D P3 = new Point3D(0.0f, new Vector3(1.0f, 0.0f, 0.0f));
                    if (P3.PointInTriangle(A3, B3, C3))
                        Debug.Log("Error: detecetd IN");
                    else
                        Debug.Log("Point3D OK");
                }
                if (!GameFlowService.instance.IsUnlocked(FLOW.SILVER_VERSION))
                {
                    // This button takes a 35 slot only while the version is still locked; once it
                    // is unlocked, the buttons below it move up.
                    if (GUI.Button(Game.MyRect(520.0f, y += 35, 100.0f, 30.0f), "Full Version"))
                    {
                        GameFlowService.instance.Unlock(FLOW.SILVER_VERSION, -1);

                        // Only free users are promoted, and the new role is saved through a
                        // coroutine run on the Game instance.
                        if (Game.instance.gameData.user.role == USER_ROLE.USER_FREE)
                        {
                            Game.instance.gameData.user.role = USER_ROLE.USER;
                            Game.instance.StartCoroutine(GoogleCloudInterface.instance.SaveUserType());
                        }
                    }
                }

                if (GUI.Button(Game.MyRect(400.0f, y += 35, 100.0f, 30.0f), "Testing Send GA"))
                {
                    Debug.Log("Sending Analytics");
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventJoinGroup, FirebaseAnalytics.ParameterGroupId, "coucou");
                }
                if (GUI.Button(Game.MyRect(400.0f, y += 35, 100.0f, 30.0f), "Testing Push + T"))
                {
                    Debug.Log("Pushing");
                    PushInterface.instance.AddPush("Congratulation!", "Alex likes your world called World Robin #12!");
                }
                if (GUI.Button(Game.MyRect(400.0f, y += 35, 100.0f, 30.0f), "Testing Push"))
                {
                    Debug.Log("Pushing");
                    PushInterface.instance.AddPush("Congratulation! Alex likes your world called World Robin #12!\nYou obtain 235 likes.");
                }
                if (GUI.Button(Game.MyRect(400.0f, y += 35, 100.0f, 30.0f), "Firebase Fetch Data"))
                {
                    Debug.Log("fetch data");
                    FirebaseInterface.instance.Debugging();
                }
                if (GUI.Button(Game.MyRect(400.0f, y += 35, 100.0f, 30.0f), "Send Invite"))
                {
                    Debug.Log("Invites");
                    // This is a local variable, not the field used for batch processing.
                    PW_Level level = new PW_Level(LIST_LEVEL_TYPE.CUSTOM);
                    level._id = "5932c2f040748c001044f0c2";
                    PushInterface.instance.SendInvite(level, true);
                }
                if (GUI.Button(Game.MyRect(400.0f, y += 35, 100.0f, 30.0f), "Unlock achievement"))
                {
                    Debug.Log("Unlock achievement");
                    SteamInterface.Instance.UnlockAchievement(0);
                }

                if (GUI.Button(Game.MyRect(400.0f, y += 35, 100.0f, 30.0f), "Test color"))
                {
                    Debug.Log("Testing vectir3 ");

                    // Splits each i into its low three bits as r, g and b: i = 6 gives (0, 1, 1,
                    // 1). i = 8 gives (0, 0, 0, 1), because bits above the third are ignored.
                    for (float i = 0; i < 10.0f; ++i)
                    {
                        int v = (int)i;
                        int r = v % 2;
                        v = (int)((v - r) / 2.0f);
                        int g = v % 2;
                        v = (int)((v - g) / 2.0f);
                        int b = v % 2;
                        Vector4 color = new Vector4(r, g, b, 1);
                        Debug.Log("i => " + color.ToString());
                    }

                }

                if (GUI.Button(Game.MyRect(520, 300, 100, 30), "GameData Save"))
                {
                    Game.instance.gameData.Save();
                }
                if (GUI.Button(Game.MyRect(520, 335, 100, 30), "GameData Load"))
                {
                    Game.instance.gameData.Load();
                }
                if (GUI.Button(Game.MyRect(520, 200, 100, 30), "GameFlowService Save"))
                {
                    GameFlowService.instance.Save(false);
                }
                if (GUI.Button(Game.MyRect(520, 235, 100, 30), "GameFlowService Load"))
                {
                    GameFlowService.instance.Load();
                }
                if (GUI.Button(Game.MyRect(0.0f, 80.0f, 200.0f, 40.0f), "Compute CLOUD"))
                {
                    // Only the CLOUD folder is checked first; a missing folder passes null, which
                    // Compute skips.
                    string[] filePaths = Directory.Exists(Game.instance.path + "CLOUD/") ? Directory.GetFiles(Game.instance.path + "CLOUD/", "*_0.png") : null;
                    Compute(filePaths);
                }
                if (GUI.Button(Game.MyRect(0.0f, 130.0f, 200.0f, 40.0f), "Compute CAMPAIGN "))
                {
                    // GetFiles throws DirectoryNotFoundException if this folder does not exist.
                    string[] filePaths = Directory.GetFiles(Game.instance.path + "CAMPAIGN/", "*_0.png");
                    Compute(filePaths);
                }
                if (GUI.Button(Game.MyRect(0.0f, 180.0f, 200.0f, 40.0f), "Compute LEVELS"))
                {
                    string[] filePaths = Directory.GetFiles(Game.instance.path, "*.png");
                    Compute(filePaths);
                }
                if (GUI.Button(Game.MyRect(0.0f, 400.0f, 200.0f, 40.0f), "BACK"))
                {
                    Process.SetState(typeof(StateMainMenu));
                }
                // Ends the menu frame, so the processing code below runs only while files are
                // queued or being processed.
                return;
            }
        }

        // Reaching here with no processing means the queue is non-empty, so Dequeue has an item.
        if (levelProcessing == null)
        {
            string filePath = fileToCompute.Dequeue();
            // Every file in the batch is processed into the same shared level.
            levelProcessing = new PW_LevelProcessing(this.level, null, filePath);
            levelProcessing.algo_forceResize = true;
            levelProcessing.Start();
            return;
        }



        // Moves a processing that reached PARSE_COLOR_DONE on to COMPUTE_MESHES without waiting
        // for input.
        if (levelProcessing.step == PW_LevelProcessing.STEP.PARSE_COLOR_DONE)
        {
            levelProcessing.step = PW_LevelProcessing.STEP.COMPUTE_MESHES;
        }

        GUI.Label(Game.MyRect(80, 250, 400, 50), levelProcessing.filenamePicture);
        // Progress 0.42 shows "42%" and a red bar 210 wide.
        GUI.Label(Game.MyRect(80, 300, 400, 50), "" + (int)(100.0f * levelProcessing.progress) + "%");
        GUI.DrawTexture(Game.MyRect(150, 300, 500 * levelProcessing.progress, 50), Game.instance.textureRed);

        GUI.Label(Game.MyRect(200, 300, 500, 50), levelProcessing.step.ToString().ToLower());

        if (GUI.Button(Game.MyRect(0.0f, 400.0f, 200.0f, 40.0f), "CANCEL"))
        {
            // Drops the rest of the batch and the current processing; Update then has nothing to
            // drive.
            fileToCompute.Clear();
            levelProcessing = null;
        }
    }
    private void Compute(string[] filePaths)
    {
        if (filePaths != null)
        {
            foreach (string filePath in filePaths)
            {
                // Paths containing "_crop" are left out of the batch.
                if (!filePath.Contains("_crop"))
                    fileToCompute.Enqueue(filePath);
            }
        }
        // The level is created once and kept across later batches until Init resets it.
        if (level == null)
        {
            level = new PW_Level(LIST_LEVEL_TYPE.NONE);
        }
    }
}
