/*
 * Loads a level package from Resources under basePath: its textures, twelve opening-animation
 * frames and a levels index JSON whose "file" entries name the level JSONs that GetLevel parses.
 * The lock state and the score total are computed on each read from Vars and Levels. Progress is
 * stored in PlayerPrefs under a key built from Title. CompleteLevel raises the progress and
 * records the best star count after a level is finished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// класс Package 
public class Package
{
    // текстуры Package: Complete/Opened/OpenedPressed/Locked/LockedPressed
    public Texture CompleteTexture;
    public Texture OpenedTexture;
    public Texture OpenedTexturePressed;
    public Texture LockedTexture;
    public Texture LockedTexturePressed;

    // текстура Background
    public Texture Background;

    // текстура Water
    public Texture Water;

    // кадры анимации открывания Package
    public List<Texture> OpenAnimationFrames;

    public string Title;
    public int StarsToOpen;
    public List<Level> Levels;

    public Package (string basePath)
    {
        CompleteTexture = Resources.Load (basePath + "CompletePackage") as Texture;
        OpenedTexture = Resources.Load (basePath + "PackageOpened") as Texture;
        OpenedTexturePressed = Resources.Load (basePath + "PackageOpenedPressed") as Texture;
        LockedTexture = Resources.Load (basePath + "PackageLocked") as Texture;
        LockedTexturePressed = Resources.Load (basePath + "PackageLockedPressed") as Texture;

        Background = Resources.Load (basePath + "Background") as Texture;
        Water = Resources.Load (basePath + "Water") as Texture;

        OpenAnimationFrames = new List<Texture>();
        // The frames are loaded as Frame1 to Frame12. Resources.Load returns null for a missing
        // asset, so a missing frame is added as null.
        for (int i=1; i<=12; i++)
        {
            OpenAnimationFrames.Add (Resources.Load (basePath + "OpenAnimation/Frame" + i) as Texture);
        }
        
        LoadLevels(basePath);
    }

    // проверка доступности (закрыт/открыт)
    public bool Locked 
    { 
        get
        {
            // The package opens once the player's total Vars.Scores reaches StarsToOpen, or when
            // Vars.AllChests is set.
            return (Vars.Scores < StarsToOpen) && (!Vars.AllChests);
        }
    }
    // сумма очков всех уровней пакета
    public int Scores
    {
        get
        {
            int s = 0;
            foreach (Level l in Levels)
            {
                s += l.Scores;
            }
            return s;
        }
    }
    // прогресс пакета, хранится в PlayerPrefs
    public int Progress 
    {
        get
        {
            // The key is the title plus "Progress", so packages with the same title share
            // progress. With no saved key, the progress is 0.
            if (PlayerPrefs.HasKey(Title + "Progress"))
            {
                return PlayerPrefs.GetInt(Title + "Progress");
            }
            return 0;
        }

        set
        {
            PlayerPrefs.SetInt(Title + "Progress", value);
        }
    }
    // загрузка уровней
    private void LoadLevels(string basePath)
    {
        // The index is a JSON array; each entry's "file" string is appended to basePath to find
        // the level's own file.
        string json = (Resources.Load(basePath + "levels") as TextAsset).text;
        JSONObject levelInfo = new JSONObject(json);

        Levels = new List<Level>();
        foreach (JSONObject info in levelInfo.list)
        {
            String levelData = (Resources.Load(basePath + info["file"].str) as TextAsset).text;
            Level level = GetLevel(new JSONObject (levelData));
            level.Package = this;
            Levels.Add(level);
        }
    }
    // создании уровня
    public Level GetLevel(JSONObject levelJSON)
    {
        // Each land entry writes both the land type and the chip type at its x, y cell in the
        // arrays created by the Level constructor.
        Level level = new Level(levelJSON["name"].str, (int)levelJSON["width"].n, (int)levelJSON["height"].n);
        level.Stars1 = levelJSON["stars1"].n;
        level.Stars2 = levelJSON["stars2"].n;
        level.Stars3 = levelJSON["stars3"].n;

        JSONObject landJSON = levelJSON["land"];
        foreach (JSONObject land in landJSON.list)
        {
            int x = (int)land["x"].n;
            int y = (int)land["y"].n;
            string landType = land["landtype"].str;
            level.Land[x, y] = Parser.ParseLandType(landType);
            string chipType = land["chiptype"].str;
            level.Chips[x, y] = Parser.ParseChipType(chipType);
        }

        level.Answer = new List<Level.AnswerChip>();
        JSONObject answerJSON = levelJSON["answer"];
        foreach (JSONObject answer in answerJSON.list)
        {      
            Level.AnswerChip answerChip = new Level.AnswerChip();
            // An answer chip is a list of grid points plus a rotation count.
            answerChip.RotationCount = (int)answer["rotationCount"].n;
            foreach (JSONObject point in answer["points"].list)
            {
                answerChip.Add(new IntPoint((int)point["x"].n, (int)point["y"].n));
            }
            
            level.Answer.Add(answerChip);
        }

        level.HintsCount = (int)levelJSON["hintsCount"].n;
        return level;
    }

    // завершение уровня
    public int CompleteLevel(Level currentLevel, float time)
    {
        // Progress becomes at least the finished level's index plus one, capped at the last index.
        // With 20 levels, finishing index 5 at Progress 3 gives 6, and finishing index 19 gives
        // min(20, 19) = 19. A level not in the list has index -1, so Progress stays the same.
        Progress = Mathf.Min(Mathf.Max(Progress, Levels.IndexOf(currentLevel) + 1), Levels.Count - 1);
        int stars = 0;
        // A lower time earns more stars, and Stars3 is the tightest limit: with Stars3 30 and
        // Stars2 45, a time of 40 earns 2 stars.
        if (time <= currentLevel.Stars3)
        {
            stars = 3;
        } 
        else if (time <= currentLevel.Stars2)
        {
            stars = 2;
        } 
        else if (time <= currentLevel.Stars1)
        {
            stars = 1;
        } 
        else
        {
            stars = 0;
        }
        // The level keeps its best star count and the larger of its stored and new times.
        currentLevel.Scores = Mathf.Max(stars, currentLevel.Scores);
        currentLevel.PassedTime = Mathf.Max(currentLevel.PassedTime, time);
        return stars;
    }
}
