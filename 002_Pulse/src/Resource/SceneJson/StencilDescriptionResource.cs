using System;
using Pulse.Graphics;
using Pulse.Graphics.States;
using Pulse.Json;

namespace Pulse.Resource.SceneJson
{
	/// <summary>
	/// Представляет описание буфера трафарета.
	/// </summary>
    public class StencilDescriptionResource
    {
		/// <summary>
		/// Включен ли трафарет.
		/// </summary>
        [JsonMember("enabled")]
        public bool Enable;
		
		/// <summary>
		/// Эталонное значение буфера трафарета.
		/// </summary>
        [JsonMember("referenceValue")]
        public int ReferenceValue;

		/// <summary>
		/// Маска.
		/// </summary>
        [JsonMember("mask")]
        public UInt32 Mask;
		
		/// <summary>
		/// Маска записи.
		/// </summary>
        [JsonMember("writeMask")]
        public UInt32 WriteMask;

		/// <summary>
		/// Корректировка буфера трафарета, если тест трафарета не пройден.
		/// </summary>
		[JsonMember("fail")]
        public StencilOperation Fail;

		/// <summary>
		/// Корректировка буфера трафарета, если тест трафарета пройден, а тест глубины не пройден.
		/// </summary>
		[JsonMember("zFail")]
        public StencilOperation ZFail;
		
		/// <summary>
		/// Корректировка буфера трафарета, если тест трафарета и тест глубины пройдены.
		/// </summary>
		[JsonMember("zPass")]
        public StencilOperation ZPass;

		/// <summary>
		/// Сравнение нового значения со значением в буфера трафарета.
		/// </summary>
        [JsonMember("function")]
        public CompareFunction Function;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public StencilDescriptionResource()
        {
            // These defaults describe a disabled stencil that leaves the buffer unchanged: both
            // masks are all ones, every operation is Keep and the test always passes.
            Enable = false;
            ReferenceValue = 0;
            // UInt32.MaxValue selects every stencil bit, so a description without a "mask" or
            // "writeMask" compares and writes the full value.
            Mask = UInt32.MaxValue;
            WriteMask = UInt32.MaxValue;
            Fail = StencilOperation.Keep;
            ZFail = StencilOperation.Keep;
            ZPass = StencilOperation.Keep;
            Function = CompareFunction.Always;
        }
    }
}
