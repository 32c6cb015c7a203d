/*
 * Keeps ids, tags and weights in three parallel lists, where one index names one entry. Add and
 * RemoveAt change all three together, and the copy constructor copies each into new lists. The
 * getters return the live lists, so a caller editing one must edit all three to keep the indexes
 * aligned.
 */
using System.Collections.Generic;

sealed class WeightedTagList
{
    protected List<int> Ids = new List<int>();
    protected List<int> Tags = new List<int>();
    protected List<float> Weights = new List<float>();

    // Default values
    public WeightedTagList()
    {
    }

    // Copy constructor
    public WeightedTagList(WeightedTagList status)
    {
        Ids.AddRange(status.Ids);
        Tags.AddRange(status.Tags);
        Weights.AddRange(status.Weights);
    }

    public int GetCount() { return Ids.Count; }
    public List<int> GetIds() { return Ids; }
    public List<int> GetTags() { return Tags; }
    public List<float> GetWeights() { return Weights; }

    // methods
    public void Add(int id, int tag, float weight)
    {
        Ids.Add(id);
        Tags.Add(tag);
        Weights.Add(weight);
    }
    public void RemoveAt(int index)
    {
        Ids.RemoveAt(index);
        Tags.RemoveAt(index);
        Weights.RemoveAt(index);
    }
    /// <summary>
    /// Shifts every weight by the same amount, positive or negative.
    /// </summary>
    public void OffsetWeights(float f)
    {
        for (int i = 0; i < Weights.Count; i++)
            Weights[i] += f;
    }
    public void SetTag(int index, int tag)
    {
        Tags[index] = tag;
    }
}
