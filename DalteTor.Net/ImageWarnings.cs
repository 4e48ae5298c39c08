/*
 * Flag sets that ImageWarningsParser builds from the engine's warning codes: one per image and one
 * per stream. The game reads some flags under other names; those names are the same values.
 */
using System;

namespace DalteTor.Net
{
    [Flags]
    public enum ImageWarnings
    {
        None = 0,
        LightLow = 1,
        LightSaturation = 2,
        TooManyPeople = 4,
        StrongBacklighting = 8,

        LowLight = LightLow,
        EastimatedColorSensorLightLow = LightLow,
        EstimatedColorSensorLightSaturation = LightSaturation,
        EstimatedTooManyPeople = TooManyPeople
    }

    [Flags]
    public enum ImageStreamWarnings
    {
        None = 0,
        EnvironmentChanged = 1,
        LowFrameRate = 2
    }
}
