/// <summary>
/// One step of an input sequence: the inputs to enter, and the time they must be entered in.
/// </summary>
class InputEvent {
    protected string[] InputText;
    protected float TimeLimit;
    /// <summary>
    /// ResolveInput fails the step once time reaches the limit; strings match in order.
    /// </summary>
    public InputEvent(float time_limit, params string[] input_text) {
        this.TimeLimit = time_limit;
        this.InputText = input_text;
    }
    public float GetTimeLimit() {
        return TimeLimit;
    }
    public string[] GetInputText() {
        return InputText;
    }
}
