/*
 * Overrides pixel-perfect sizing so the widget's size also follows the graphic quality setting.
 * After clearing ReferenceSprite and running the base sizing, the width and height of any assigned
 * texture are rescaled.
 */
namespace Life.Unity.Controller
{
    using Life.Unity.Application;
    using System.Reflection;

    /// <summary>
    /// Modified texture for sprite-z-scale
    /// </summary>
    public class SpriteUIAdvancedTextureBase : UIAdvancedTexture
    {
        [Obfuscation(Exclude = true)]
        public override void MakePixelPerfect()
        {
            this.ReferenceSprite = null;

            base.MakePixelPerfect();

            if (null != this.mainTexture)
            {
                // adapt and adjust quality-setting
                float scale = 40f / Application.UnityConfig.GetGraphicQuality();

                // Example: a quality of 80 gives a scale of 0.5, so a 256 by 128 texture is sized
                // 128 by 64, and the int cast drops any fraction.
                int finalWidth = (int)(this.mainTexture.width * scale);
                int finalHeight = (int)(this.mainTexture.height * scale);

                this.width = finalWidth;
                this.height = finalHeight;
            }
        }
    }
}
