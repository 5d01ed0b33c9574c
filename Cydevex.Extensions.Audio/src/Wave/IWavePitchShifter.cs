#region

using System;

#endregion

namespace Cydevex.Extensions.Audio.Wave;

/// <summary>
/// Pitch estimator over samples of type T.
/// </summary>
public interface IPitchDetector<T> where T : struct
{
    /// <summary>
    /// 기본 주파수를 측정합니다.
    /// </summary>
    double DetectPitchFrequency(ReadOnlySpan<T> data, int sampleRate);

    /// <summary>
    /// 피치 인덱스를 가져옵니다.
    /// </summary>
    int DetectPitchIndex(ReadOnlySpan<T> data, int sampleRate);
}

/// <summary>
/// Changes playback speed of raw wave bytes by the given ratio.
/// </summary>
public interface ITimeStretcher<T> where T : struct
{
    /// <summary>
    /// 속도를 변경합니다.
    /// </summary>
    byte[] Stretch(byte[] wave, int samplingRate, float fastRatio);
}

/// <summary>
/// Pitch estimator over 16-bit PCM samples.
/// </summary>
public interface IPitchDetector16 : IPitchDetector<short>
{
}

/// <summary>
/// Pitch estimator over samples as doubles.
/// </summary>
public interface IPitchDetector32D : IPitchDetector<double>
{
}

/// <summary>
/// Changes playback speed of 16-bit PCM wave bytes.
/// </summary>
public interface ITimeStretcher16 : ITimeStretcher<short>
{
}
