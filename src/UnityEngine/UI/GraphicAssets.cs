/*
 * Builds every UI material and the two one-pixel textures once, when the static constructor first
 * runs, and hands them out through read-only properties. Each material wraps a shader found by
 * name. GetStencilMaterial maps the four plain materials to their stencil counterparts by
 * reference, so it only recognises the instances made by the latest LoadShaders call. Calling
 * LoadShaders again rebuilds every material and texture and resets the global UV animation values.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    // 與圖形有關的資產
    public static class GraphicAssets
    {
        // Default GUI material
        private static Material s_DefaultUI;        // UI/Default-NS
        private static Material s_DefaultText;      // UI/Default Font-NS
        private static Material s_GrayUI;           // UI/Default-Gray-NS
        private static Material s_DoubleUI;         // UI/Default-Double-NS
        
        // Default image graphic material
        private static Material s_BackgroundUI;     // Unlit/Texture-Color
        
        // Default material with stencil
        private static Material s_DefaultUI_Stencil;// UI/Default
        private static Material s_DefaultText_Stencil;// UI/Default Font
        private static Material s_GrayUI_Stencil;// UI/Default-Gray
        private static Material s_DoubleUI_Stencil; // UI/Default-Double

// UV animation
        private static Material s_UVAnim_Stencil; // UI/UV Anim Add

// basic texture
        private static Texture2D s_WhiteTexture; // white color texture
        private static Texture2D s_EmptyTexture; // clear color texture

        static GraphicAssets()
        {
            // Runs once before the first use of any member, so every property already holds a
            // built value by then.
            LoadShaders();
        }
        
        /// <summary>
        /// Each call creates new Material and Texture2D objects, so materials fetched before a
        /// second call no longer match in GetStencilMaterial.
        /// </summary>
        public static void LoadShaders()
        {
// Graphic 的 shader
            s_DefaultUI = CreateMaterial("UI/Default-NS",      "Default UI");
            s_DefaultText = CreateMaterial("UI/Default Font-NS","Default Text");
            s_GrayUI = CreateMaterial("UI/Default-Gray-NS",    "Gray UI");
            s_DoubleUI = CreateMaterial("UI/Default-Double-NS", "Double UI");
            
// Image 的 shader
            s_BackgroundUI = CreateMaterial("Unlit/Texture-Color", "Background UI");

// 可以 stencil 的 shader
            s_DefaultUI_Stencil = CreateMaterial("UI/Default",      "Default UI Stencil");
            s_DefaultText_Stencil = CreateMaterial("UI/Default Font","Default Text Stencil");
            s_GrayUI_Stencil = CreateMaterial("UI/Default-Gray",    "Gray UI Stencil");
            s_DoubleUI_Stencil = CreateMaterial("UI/Default-Double", "Double UI Stencil");
            s_UVAnim_Stencil = CreateMaterial("UI/UV Anim Add", "UV Anim Stencil");

            // This is Unity's shared built-in white texture, not a new object like the clear one
            // below.
            s_WhiteTexture = Texture2D.whiteTexture;
            s_EmptyTexture = CreateTextureUnit(Color.clear);

            // Global shader values are read by every shader that declares these properties, such
            // as the UV Anim one, so setting them here changes all such materials at once.
            Shader.SetGlobalFloat("_UI_UVAnim_SpeedX", -10f);
            Shader.SetGlobalFloat("_UI_UVAnim_TilingX", 2f);
        }

        public static Material                  defaultGraphicMaterial  { get { return s_DefaultUI; } }
        public static Material                  defaultTextMaterial     { get { return s_DefaultText; } }
        public static Material                  grayGraphicMaterial     { get { return s_GrayUI; } }
        public static Material                  doubleGraphicMaterial   { get { return s_DoubleUI; } }
        public static Material                  backgroundGraphicMaterial { get { return s_BackgroundUI; } }
        public static Material                  uvAnim                  { get { return s_UVAnim_Stencil; } }
        public static Texture2D                 whiteTexture            { get { return s_WhiteTexture; } }
        public static Texture2D                 emptyTexture            { get { return s_EmptyTexture; } }

        /// <summary>
        /// 取得 baseMat 對應的 stencil 材質 (如果可以的話)
        /// </summary>
        /// <param name="baseMat"></param>
        /// <returns></returns>
        public static Material GetStencilMaterial(Material baseMat)
        {
            // Reference comparison, so a copy of a default material, or one from an earlier
            // LoadShaders call, falls through.
            if (baseMat == s_DefaultUI) {
                return s_DefaultUI_Stencil;
            } else if (baseMat == s_DefaultText) {
                return s_DefaultText_Stencil;
            } else if (baseMat == s_GrayUI) {
                return s_GrayUI_Stencil;
            } else if (baseMat == s_DoubleUI) {
                return s_DoubleUI_Stencil;
            }
            // The background material, the stencil and UV Anim materials themselves, and any other
            // material come back unchanged.
            return baseMat;
        }

        static Material CreateMaterial(string sdr_name, string mat_name)
        {
            // DontSave keeps the material out of saved scenes and out of
            // Resources.UnloadUnusedAssets.
            return new Material(Shader.Find(sdr_name)) { hideFlags = HideFlags.DontSave, name = mat_name };
        }

        static Texture2D CreateTextureUnit(Color color)
        {
            // One pixel, no mipmaps, in the same format as the built-in white texture.
            Texture2D tex2d = new Texture2D(1, 1, Texture2D.whiteTexture.format, false);
            tex2d.SetPixel(0, 0, color);
            // Apply uploads the pixel set above to the GPU; without it the texture would not show
            // the new color when drawn.
            tex2d.Apply();
            tex2d.hideFlags = HideFlags.DontSave;
            return tex2d;
        }
    }
}
