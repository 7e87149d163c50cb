/*
 * Holds four vibration parameters and a duration, each nudged up or down by per-call methods and
 * shown on a debug text label. Each step is scaled by Time.deltaTime, so a method called every
 * frame changes its value at a steady per-second rate. All values are clamped after every change,
 * and every change refreshes the text. The class itself only stores and displays the values.
 */
using UnityEngine;

public class NintendoSwitchVibrationManager : PseudoSingleton<NintendoSwitchVibrationManager>
{
    private float amplitudeLow;
    private float frequencyLow;
    private float amplitudeHigh;
    private float frequencyHigh;
    /// <summary>
    /// Starts at 0.1 and stays within 0 to 5 seconds.
    /// </summary>
    private float duration = 0.1f;

    public void AddDuration()
    {
        // Called every frame for one second, this adds 1 in total.
        duration += Time.deltaTime;
        duration = Mathf.Clamp(duration, 0, 5f);
        UpdateText();
    }

    public void DecDuration()
    {
        duration -= Time.deltaTime;
        duration = Mathf.Clamp(duration, 0, 5f);
        UpdateText();
    }

    public void AddAmplitudeLow()
    {
        amplitudeLow += Time.deltaTime;
        amplitudeLow = Mathf.Clamp(amplitudeLow, 0, 1f);
        UpdateText();
    }
    public void DecAmplitudeLow()
    {
        amplitudeLow -= Time.deltaTime;
        amplitudeLow = Mathf.Clamp(amplitudeLow, 0, 1f);
        UpdateText();
    }
    public void AddfrequencyLow()
    {
        // The rate is 80 per second, clamped to 0 to 320. Example: holding for one second from 300
        // gives 380, which is clamped to 320.
        frequencyLow += Time.deltaTime * 80f;
        frequencyLow = Mathf.Clamp(frequencyLow, 0, 160f * 2f);
        UpdateText();
    }
    public void DecfrequencyLow()
    {
        frequencyLow -= Time.deltaTime * 80f;
        frequencyLow = Mathf.Clamp(frequencyLow, 0, 160f * 2f);
        UpdateText();
    }
    public void AddamplitudeHigh()
    {
        amplitudeHigh += Time.deltaTime;
        amplitudeHigh = Mathf.Clamp(amplitudeHigh, 0, 1f);
        UpdateText();
    }
    public void DecamplitudeHigh()
    {
        amplitudeHigh -= Time.deltaTime;
        amplitudeHigh = Mathf.Clamp(amplitudeHigh, 0, 1f);
        UpdateText();
    }
      public void AddfrequencyHigh()
    {
        frequencyHigh += Time.deltaTime * 80f;
        frequencyHigh = Mathf.Clamp(frequencyHigh, 0, 160f * 2f);
        UpdateText();
    }
    public void DecfrequencyHigh()
    {
        frequencyHigh -= Time.deltaTime * 80f;
        frequencyHigh = Mathf.Clamp(frequencyHigh, 0, 160f * 2f);
        UpdateText();
    }
    public void UpdateText()
    {
        // The text label is optional, so the values still change when no debug label exists.
        if(PseudoSingleton<DebugVibrationText>.instance == null)
        {
            return;
        }
        
        PseudoSingleton<DebugVibrationText>.instance.myText.text = "AmpLow = " + amplitudeLow + " | FreqLow = " + frequencyLow + "\n AmpHigh = " + amplitudeHigh + " | FreqHigh " + frequencyHigh + "\n duration " + duration;
    }
}
