// Stand-in for TextMeshPro and the post-processing stack: the values are kept, nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        /// <summary>
        /// Here a set value always takes effect; the real package applies a parameter only when its
        /// overrideState is on, a flag this stub lacks.
        /// </summary>
        public T value;
    }

    public sealed class FloatParameter : ParameterOverride<float> { }

    public sealed class Vector2Parameter : ParameterOverride<Vector2> { }

    public abstract class PostProcessEffectSettings { }

    public sealed class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
        public Vector2Parameter center = new Vector2Parameter { value = new Vector2(0.5f, 0.5f) };
    }

    public sealed class LensDistortion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
        public FloatParameter centerX = new FloatParameter();
        public FloatParameter centerY = new FloatParameter();
    }

    public class PostProcessProfile
    {
        readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T GetSetting<T>() where T : PostProcessEffectSettings => settings.OfType<T>().FirstOrDefault();

        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            var setting = new T();
            settings.Add(setting);
            return setting;
        }
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile = new PostProcessProfile();
    }
}
