using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;

using FEXNA;
using YetiLibrary;

/// <summary>
/// Keeps each lane's inputs per frame in stateBits. GetHead() is the live state. head is an older
/// state that only advances through frames whose versionCounts reached CurrentDepth(), and frames
/// behind it are dropped.
/// </summary>
sealed class TimelineRecorder
{
    protected int currentIndex;
    protected int tickCount;
    protected GameState head;
    protected Text_Sprite counterLabel;
    protected bool isActive;
    protected int depth;
    protected Dictionary<int, List<int>>[] flipSets;
    protected bool needsRefresh;
    protected bool needsRewind;
    protected bool hasStarted;
    protected int stepCount;
    protected int reserved;
    protected int minDepth;
    protected int maxDepth;
    protected int[] leftHistory;
    protected int[] rightHistory;
    protected int stallTimer;
    protected int overrunStreak;
    protected int[] spareCounts;
    protected int spareCount;
    protected int spareIndex;
    protected int[] spareOffsets;
    protected DateTime lastUpdateTime;
    protected List<Text_Sprite> sprites = new List<Text_Sprite>();
    protected Dictionary<int, BitArray[]> stateBits = new Dictionary<int, BitArray[]>();
    protected Dictionary<int, List<int>> branchMap = new Dictionary<int, List<int>>();
    protected Dictionary<int, int> versionCounts = new Dictionary<int, int>();
    protected List<int> pendingIndices = new List<int>();
    protected List<int> invalidIndices = new List<int>();
    protected List<int> unusedIndices = new List<int>();
    protected List<int> reservedList = new List<int>();
    protected Dictionary<int, List<string>[]> stringStateMap = new Dictionary<int, List<string>[]>();
    protected List<int> unusedHistory = new List<int>();
    protected object syncLock = new object();

    public TimelineRecorder()
    {
        counterLabel = new Text_Sprite();
        counterLabel.texture = ContentHolder.Content.Load<Texture2D>(ResourceLookup.Get(-1626429753));
        counterLabel.Font = ResourceLookup.Get(-1626429813);
        Initialize();
    }

    protected int CurrentDepth()
    {
        return ContentHolder.GetPlayerCount();
    }
    public bool IsActive()
    {
        return isActive;
    }
    protected int GetLimit()
    {
        return ContentHolder.GetLaneCount();
    }
    protected void SetDepth(int value)
    {
        ContentHolder.SetPlayerCount(value);
    }
    protected GameState GetHead()
    {
        return ContentHolder.State;
    }
    protected void SetHead(GameState value)
    {
        ContentHolder.State = value;
    }

    public void OnReset()
    {
    }

    protected void Initialize()
    {
        stateBits.Clear();
        branchMap.Clear();
        flipSets = new Dictionary<int, List<int>>[GetHead().GetLaneCount()];
        versionCounts.Clear();

        // The head frame must exist before the loop below, because EnsureStateAt copies each new
        // frame from the one before it.
        stateBits[GetHead().GetFrame()] = new BitArray[GetHead().GetLaneCount()];
        for (int i = 0; i < GetHead().GetLaneCount(); i++)
        {
            stateBits[GetHead().GetFrame()][i] = new BitArray(InputState.ButtonCount());
        }
        versionCounts[GetHead().GetFrame()] = 1;

        for (int i = GetHead().GetFrame() + 1; i <= GetHead().GetFrame() + depth; i++)
        {
            EnsureStateAt(i);
        }

        for (int i = 0; i < GetHead().GetLaneCount(); i++)
        {
            flipSets[i] = new Dictionary<int, List<int>>();
        }
    }

    public bool ShouldStall()
    {
        tickCount++;
        if (!isActive)
            return false;

        // Every sixth tick never stalls, so play keeps moving.
        if (tickCount % 6 != 0)
        {
            lock (flipSets)
            {
                for (int i = 0; i < CurrentDepth(); i++)
                {
                    if (i != ContentHolder.LocalPlayer)
                    {
                        bool complete = versionCounts.ContainsKey(head.GetFrame()) && !(versionCounts[head.GetFrame()] < CurrentDepth());
                        // && binds tighter than ?:, so the test is (complete && any flips). A
                        // remote lane stalls play once the live frame leads that lane's newest
                        // flip, or else head, by more than 60 frames.
                        if (complete && flipSets[i].Count > 0
                            ? GetHead().GetFrame() - flipSets[i].Keys.Max() > 60
                            : GetHead().GetFrame() - head.GetFrame() > 60)
                        {
                            return true;
                        }
                    }
                }
            }
            if (stallTimer > 0)
            {
                stallTimer--;
                return true;
            }
        }
        return false;
    }

    public void UpdateLabel()
    {
        if (HandleSoftReset())
            return;

        lock (syncLock)
        {
            if (ContentHolder.ResetPending)
            {
                OnReset();
                ContentHolder.ResetPending = false;
            }

            // Local input is stored before the live state advances.
            RecordState();
            Advance();
            if (isActive)
            {
                lock (flipSets)
                {
                    counterLabel.Value = currentIndex.ToString() + ResourceLookup.Get(-1626429731) + head.GetFrame().ToString() +
                        (CurrentDepth() > 1 && flipSets[1 - ContentHolder.LocalPlayer].Count > 0
                            ? ResourceLookup.Get(-1626429731) + flipSets[1 - ContentHolder.LocalPlayer].Keys.Max().ToString()
                            : string.Empty);
                }
            }
            needsRewind = false;
            needsRefresh = false;
        }
    }

    protected bool HandleSoftReset()
    {
        if (Input.soft_reset())
        {
            ContentHolder.GetAudio().stop();
            Reset();
            return true;
        }
        return false;
    }

    public bool ShouldSkip(float time)
    {
        return true;
    }

    protected void RecordState()
    {
        EnsureCurrentState();
        // Input delay: with depth 2 and live frame 10, the keyboard goes into frame 13.
        stateBits[GetHead().GetNextFrame() + depth][ContentHolder.LocalPlayer] = InputState.ReadKeyboard();
    }

    protected void EnsureCurrentState()
    {
        EnsureStateAt(GetHead().GetNextFrame() + depth);
    }

    protected void EnsureStateAt(int index)
    {
        lock (stateBits)
        {
            if (!stateBits.ContainsKey(index))
            {
                stateBits.Add(index, new BitArray[GetHead().GetLaneCount()]);
                // Needs frame index - 1, or this throws KeyNotFoundException. A new frame repeats
                // the previous buttons, and its count starts at 1.
                for (int i = 0; i < GetHead().GetLaneCount() && i < stateBits[index - 1].Length; i++)
                {
                    stateBits[index][i] = new BitArray(stateBits[index - 1][i]);
                }
                versionCounts[index] = 1;
            }
        }
    }

    protected void ApplyFlips()
    {
        for (int player = 0; player < CurrentDepth(); player++)
        {
            int index = head.GetNextFrame();
            // Flips are toggles against the frame before. Only unbroken frames from head's next
            // frame onward are consumed, and a gap ends the loop.
            while (flipSets[player].ContainsKey(index))
            {
                lock (stateBits)
                {
                    EnsureStateAt(index);
                    BitArray state = new BitArray(stateBits[index - 1][player]);
                    lock (flipSets)
                    {
                        foreach (int bit in flipSets[player][index])
                        {
                            state[bit] = !state[bit];
                        }
                    }
                    // If an already simulated frame gets different input, it is marked invalid so
                    // the replay starts again from head.
                    if (index <= GetHead().GetFrame())
                    {
                        bool same = true;
                        for (int i = 0; i < state.Length; i++)
                        {
                            if (stateBits[index][player][i] != state[i])
                            {
                                same = false;
                                break;
                            }
                        }
                        if (!same)
                            invalidIndices.Add(index);
                    }
                    // Later frames were filled by copying, so the corrected input is carried
                    // through to the newest frame.
                    int last = stateBits.Keys.Max();
                    for (int i = index; i <= last; i++)
                    {
                        stateBits[i][player] = new BitArray(state);
                    }
                }
                lock (flipSets)
                {
                    flipSets[player].Remove(index);
                }
                // One more lane has counted for this frame, which is queued for RewindToHead.
                versionCounts[index] = versionCounts[index] + 1;
                pendingIndices.Add(index);
                index++;
            }
        }
    }

    protected void CheckOverrun()
    {
        float left = 0f;
        float right = 0f;
        lock (leftHistory)
        {
            for (int i = 0; i < leftHistory.Length; i++)
            {
                if (i != ContentHolder.LocalPlayer)
                    left += leftHistory[i];
            }
            // Averages over every lane except the local one: with three lanes and 4 and 6 for the
            // others, the result is 5.
            left /= leftHistory.Length - 1;
        }
        lock (rightHistory)
        {
            for (int i = 0; i < rightHistory.Length; i++)
            {
                if (i != ContentHolder.LocalPlayer)
                    right += rightHistory[i];
            }
            right /= rightHistory.Length - 1;
        }

        if (right > left)
        {
            overrunStreak++;
            if (overrunStreak > 60)
            {
                // After more than 60 calls in a row with right above left, this adds streak / 60
                // stall ticks and lowers the streak by 60 / (right - left). For example, a streak
                // of 61 with a gap of 2 adds 1 and leaves 31.
                stallTimer += overrunStreak / 60;
                overrunStreak -= (int)(60f / (1f * (right - left)));
            }
        }
        else
            overrunStreak = 0;
    }

    public void Advance()
    {
        RewindToHead();
        // Copies the array only; its elements are the same BitArray objects.
        BitArray[] state = new BitArray[stateBits[GetHead().GetNextFrame()].Length];
        stateBits[GetHead().GetNextFrame()].CopyTo(state, 0);
        GetHead().Update(state);
        currentIndex = GetHead().GetFrame();
        if (CurrentDepth() == 1 || !isActive)
            TrimHistory(currentIndex);
    }

    protected void RewindToHead()
    {
        int target = GetHead().GetFrame();
        // Takes the oldest pending frame first. An invalid one restarts from a copy of head and
        // replays up to it; otherwise the live state is already past it.
        while (pendingIndices.Count > 0 && pendingIndices.Min() <= target)
        {
            int index = pendingIndices.Min();
            if (invalidIndices.Contains(index))
                SetHead(new GameState(head));
            while (GetHead().GetFrame() < index)
            {
                GetHead().Update(stateBits[GetHead().GetNextFrame()]);
            }
            TrimHistory(index);
            // ApplyFlips can queue one frame more than once, so all of its copies are dropped.
            while (pendingIndices.Contains(index))
            {
                pendingIndices.Remove(index);
            }
            invalidIndices.Remove(index);
        }
        while (GetHead().GetFrame() < target)
        {
            GetHead().Update(stateBits[GetHead().GetNextFrame()]);
        }
    }

    protected void TrimHistory(int index)
    {
        // Trims only when every lane has counted for the frame. versionCounts must hold index, or
        // this throws KeyNotFoundException.
        if (versionCounts[index] >= CurrentDepth())
        {
            if (isActive)
            {
                // Head steps forward to index, discarding each frame it leaves behind.
                while (head.GetFrame() < index)
                {
                    head.Update(stateBits[head.GetNextFrame()]);
                    stateBits.Remove(head.GetFrame() - 1);
                    versionCounts.Remove(head.GetFrame() - 1);
                }
                return;
            }
            // When inactive, this drops every kept frame before index.
            for (int i = stateBits.Keys.Min(); i < index; i++)
            {
                stateBits.Remove(i);
                versionCounts.Remove(i);
            }
        }
    }

    public void Reset()
    {
        isActive = false;
        GetHead().ResetFrame();
        GetHead().ClearBattle();
        head = null;
        Initialize();
        ContentHolder.LocalPlayer = 0;
    }

    public void Step()
    {
        stepCount++;
    }

    protected void OnTick(int index)
    {
    }

    public void DrawAll(SpriteBatch spriteBatch, GraphicsDevice graphics, List<RenderTarget2D> render_targets)
    {
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
        counterLabel.draw(spriteBatch);
        foreach (Text_Sprite text in sprites)
        {
            text.draw(spriteBatch);
        }
        spriteBatch.End();
    }
}
