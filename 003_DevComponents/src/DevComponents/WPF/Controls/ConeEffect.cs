using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Allows custom effect to be applied over the surface with calculatable cone effect.
    /// </summary>
    public class ConeEffect : ShaderEffect
    {
        #region Creation
        /// <summary>
        /// One PixelShader instance is shared by every ConeEffect, so the shader file is loaded
        /// only once.
        /// </summary>
        static private PixelShader _PixelShader = new PixelShader();

        public static readonly DependencyProperty InputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ConeEffect), 0);

        #region Center
        /// <summary>
        /// Shader constant register 0 holds the center in normalized texture coordinates, where
        /// (0.5, 0.5) is the middle of the surface.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center",
            typeof(Point), typeof(ConeEffect),
            new UIPropertyMetadata(new Point(0.5, 0.5), PixelShaderConstantCallback(0)));
        #endregion

        #region Angle
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(ConeEffect),
            new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1)));
        #endregion

        #region MaxSampleAngle
        public static readonly DependencyProperty MaxSampleAngleProperty =
            DependencyProperty.Register("MaxSampleAngle", typeof(double), typeof(ConeEffect),
            new UIPropertyMetadata(0.99, PixelShaderConstantCallback(2)));
        #endregion

        /// <summary>
        /// The relative path is resolved to a pack URI within this assembly, so Cone.ps has to be
        /// built in as a resource at that path.
        /// </summary>
        static ConeEffect()
        {
            string uriPath = @"ShaderEffects\Cone.ps";
            _PixelShader.UriSource = uriPath.MakePackUri();
        }

        /// <summary>
        /// Initializes a new instance of the ConeEffect class.
        /// </summary>
        public ConeEffect()
        {
            PixelShader = _PixelShader;

            // Pushes the default values into the shader registers, because the change callbacks do
            // not fire for default values.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(CenterProperty);
            UpdateShaderValue(AngleProperty);
            UpdateShaderValue(MaxSampleAngleProperty);
        }
        #endregion

        /// <summary>
        /// Gets or sets input surface.
        /// </summary>
        public Brush Input
        {
            get
            {
                return (Brush)this.GetValue(InputProperty);
            }

            set
            {
                this.SetValue(InputProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the center point of the effect. The default value is (0.5, 0.5).
        /// </summary>
        public Point Center
        {
            get
            {
                return (Point)this.GetValue(CenterProperty);
            }
            set
            {
                this.SetValue(CenterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the virtual degree to rotate the shader by about it's center.
        /// </summary>
        public double Angle
        {
            get
            {
                return (double)this.GetValue(AngleProperty);
            }
            set
            {
                this.SetValue(AngleProperty, value);
            }
        }

        public double MaxSampleAngle
        {
            get
            {
                return (double)this.GetValue(MaxSampleAngleProperty);
            }
            set
            {
                this.SetValue(MaxSampleAngleProperty, value);
            }
        }
    }
}
