/*
 * Holds GLSL ES source text for five vertex/fragment shader pairs: Phong lighting, textured Phong,
 * one flat color, per-vertex color and textured sprites. Each _VS string is meant to be linked
 * with the _FS string of the same prefix, because their varyings must match in name and type. The
 * attribute and uniform names written in these strings are the names a program has to bind or
 * query. Most GLSL statements are joined with no line breaks, which GLSL accepts; only
 * preprocessor lines carry "\n", because a directive ends at the end of its line.
 */
namespace GalviRen.Core.Graphics.Rendering.Platform.ES2.Shaders
{
    /// <summary>
    /// Constants are inlined into each using expression at compile time, so the strings need no
    /// runtime setup.
    /// </summary>
    internal static class ShaderSources
    {
        /// <summary>
        /// Lights each fragment with one point light in view space, where the eye sits at the
        /// origin, which is why eyeDirection is the negated position and pointLightPosition is read
        /// as a view-space point. The weighting is ambientLightColor*ambientIntensity +
        /// pointLightColor*max(N·L,0)*diffuseIntensity +
        /// pointLightSpecularColor*max(R·E,0)^specularity*specularIntensity. For example, white
        /// light, ambient 0.2, diffuse 0.8 and N·L = 0.5 give 0.2 + 0.4 = 0.6 before the specular
        /// term. The sum is not clamped, and alpha passes through from color unchanged. GLSL leaves
        /// pow(0, y) undefined for y &lt;= 0, so specularity should stay positive.
        /// </summary>
        public const string PHONG_FS = "#ifdef GL_ES\n" +
                                        "precision highp float;\n" +
                                        "#endif\n" +

                                        "varying vec4 modelViewPosition;" +
                                        "varying vec3 transformedNormal;" +

                                        "uniform vec4 color;" +
                                        "uniform vec3 ambientLightColor;" +
                                        "uniform float ambientIntensity;" +
                                        "uniform float diffuseIntensity;" +
                                        "uniform float specularIntensity;" +
                                        "uniform float specularity;" +
                                        "uniform vec3 pointLightSpecularColor;" +
                                        "uniform vec3 pointLightColor;" +
                                        "uniform vec3 pointLightPosition;" +

                                        "vec3 getPointLightWeighting(in vec3 location) {" +
                                        "vec3 lightDirection = normalize(location - modelViewPosition.xyz);" +
                                        "vec3 normalizedNormal = normalize(transformedNormal);" +
                                        "vec3 eyeDirection = normalize(-modelViewPosition.xyz);" +
                                        "vec3 reflectionDirection = reflect(-lightDirection, normalizedNormal);" +
                                        "float specularWeighting = pow(max(dot(reflectionDirection, eyeDirection), 0.0), specularity);" +
                                        "float diffuseWeighting = max(dot(normalizedNormal, lightDirection), 0.0);" +
                                        "return (ambientLightColor * ambientIntensity) +" +
                                        "(pointLightColor * diffuseWeighting * diffuseIntensity) +" +
                                        "(pointLightSpecularColor * specularWeighting * specularIntensity);" +
                                        "}" +

                                        "void main(void) {" +
                                        "vec3 lightWeighting = getPointLightWeighting(pointLightPosition);" +
                                        "vec4 pixelColor = color;" +
                                        "float alpha = color.a;" +
                                        "gl_FragColor = vec4(pixelColor.rgb * lightWeighting, alpha);" +
                                        "}";

        /// <summary>
        /// Keeps the view-space position as a varying for the lighting maths, then projects it to
        /// clip space. The normal is multiplied by modelViewMatrix with w = 0 so that translation
        /// drops out. Uniform scaling is undone by the normalize in the fragment stage.
        /// </summary>
        public const string PHONG_VS = "attribute vec3 vertexPosition;" +
                                        "attribute vec3 vertexNormal;" +

                                        "uniform mat4 modelViewMatrix;" +
                                        "uniform mat4 projectionMatrix;" +

                                        "varying vec4 modelViewPosition;" +
                                        "varying vec3 transformedNormal;" +

                                        "uniform mat3 normalMatrixTranspose;" +
                                        "void main(void) {" +
                                        "modelViewPosition = modelViewMatrix * vec4(vertexPosition, 1.0);" +
                                        "gl_Position = projectionMatrix * modelViewPosition;" +

                                        "transformedNormal = vec3(modelViewMatrix * vec4(vertexNormal, 0.0));" +
                                        "}";

        /// <summary>
        /// Writes the color uniform to every fragment, with no lighting. GLSL ES fragment shaders
        /// have no default float precision, so the mediump line is needed for this to compile
        /// there.
        /// </summary>
        public const string SINGLECOLOR_FS = "precision mediump float;" +
                                            "uniform vec4 color;" +

                                            "void main(void) {" +
                                            "gl_FragColor = color;" +
                                            "}";

        /// <summary>
        /// Applies modelViewMatrix first, then projectionMatrix. It passes no varyings, matching
        /// SINGLECOLOR_FS, which reads none.
        /// </summary>
        public const string SINGLECOLOR_VS = "attribute vec3 vertexPosition;" +

                                            "uniform mat4 modelViewMatrix;" +
                                            "uniform mat4 projectionMatrix;" +

                                            "void main(void) {" +
                                            "gl_Position = projectionMatrix * modelViewMatrix * vec4(vertexPosition, 1.0);" +
                                            "}";

        /// <summary>
        /// Outputs the texel of mTexture at the interpolated coordinate, including its alpha, with
        /// no tint or lighting.
        /// </summary>
        public const string SPRITESHADER_FS = "precision mediump float;" +
                                            "varying vec2 texCoordOut;" +
                                            "uniform sampler2D mTexture;" +

                                            "void main(){" +
                                            "vec4 baseColor = texture2D(mTexture, texCoordOut);" +
                                            "gl_FragColor = baseColor;" +
                                            "}";

        /// <summary>
        /// Passes the texture coordinate through for interpolation. vertexPosition is written
        /// straight to gl_Position with w = 1, so positions are read as clip-space coordinates: a
        /// quad from -1 to 1 in x and y covers the whole viewport.
        /// </summary>
        public const string SPRITESHADER_VS = "uniform mat4 projectionMatrix;" +
        "uniform mat4 modelViewMatrix;" +
        "attribute vec3 vertexPosition;" +
        "attribute vec2 texCoordIn;" +
        "varying vec2 texCoordOut;" +

                                            "void main(){" +
                                            "texCoordOut = texCoordIn;" +
                                            "gl_Position = vec4(vertexPosition,1.0);" +
                                            "}";

        /// <summary>
        /// Uses the same point-light weighting as PHONG_FS, but the base color comes from the
        /// texture only when textureEnabled is exactly 1.0. The test is an exact float comparison,
        /// so a value such as 0.5 falls back to the color uniform. Alpha always comes from color.a,
        /// so the texture's own alpha never reaches the output.
        /// </summary>
        public const string TEXTUREDPHONG_FS = "#ifdef GL_ES\n" +
                                                "precision highp float;\n" +
                                                "#endif\n" +

                                                "varying vec4 modelViewPosition;" +
                                                "varying vec3 transformedNormal;" +
                                                "varying vec2 textureCoordsOut;" +

                                                "uniform vec4 color;" +
                                                "uniform vec3 ambientLightColor;" +
                                                "uniform float ambientIntensity;" +
                                                "uniform float diffuseIntensity;" +
                                                "uniform float specularIntensity;" +
                                                "uniform float specularity;" +
                                                "uniform vec3 pointLightSpecularColor;" +
                                                "uniform vec3 pointLightColor;" +
                                                "uniform vec3 pointLightPosition;" +

                                                "uniform float textureEnabled;" +
                                                "uniform sampler2D textureSampler;" +

                                                "vec3 getPointLightWeighting(in vec3 location) {" +
                                                "vec3 lightDirection = normalize(location - modelViewPosition.xyz);" +
                                                "vec3 normalizedNormal = normalize(transformedNormal);" +
                                                "vec3 eyeDirection = normalize(-modelViewPosition.xyz);" +
                                                "vec3 reflectionDirection = reflect(-lightDirection, normalizedNormal);" +
                                                "float specularWeighting = pow(max(dot(reflectionDirection, eyeDirection), 0.0), specularity);" +
                                                "float diffuseWeighting = max(dot(normalizedNormal, lightDirection), 0.0);" +
                                                "return (ambientLightColor * ambientIntensity) +" +
                                                "(pointLightColor * diffuseWeighting * diffuseIntensity) +" +
                                                "(pointLightSpecularColor * specularWeighting * specularIntensity);" +
                                                "}" +

                                                "void main(void) {" +
                                                "vec3 lightWeighting = getPointLightWeighting(pointLightPosition);" +
                                                "float alpha = color.a;" +
                                                "vec4 pixelColor;" +
                                                "if ( textureEnabled == 1.0 ) {" +
                                                "pixelColor = texture2D(textureSampler, textureCoordsOut);" +
                                                "} else {" +
                                                "pixelColor = color;" +
                                                "}" +
                                                "gl_FragColor = vec4(pixelColor.rgb * lightWeighting, alpha);" +
                                                "}";

        /// <summary>
        /// Transforms position and normal as PHONG_VS does, and scales the texture coordinates by
        /// textureScaleFactor. A factor of 4 turns 0..1 into 0..4, which tiles the texture four
        /// times when the sampler wraps with repeat. GLSL initializes uniforms to zero at link
        /// time, so if the factor is never set, every fragment samples coordinate (0,0).
        /// </summary>
        public const string TEXTUREDPHONG_VS = "attribute vec3 vertexPosition;" +
                                                "attribute vec3 vertexNormal;" +
                                                "attribute vec2 textureCoordsIn;" +

                                                "uniform mat4 modelViewMatrix;" +
                                                "uniform mat4 projectionMatrix;" +
                                                "uniform float textureScaleFactor;" +

                                                "varying vec4 modelViewPosition;" +
                                                "varying vec3 transformedNormal;" +
                                                "varying vec2 textureCoordsOut;" +

                                                "void main(void) {" +
                                                "modelViewPosition = modelViewMatrix * vec4(vertexPosition, 1.0);" +
                                                "gl_Position = projectionMatrix * modelViewPosition;" +

                                                "transformedNormal = vec3(modelViewMatrix * vec4(vertexNormal, 0.0));" +

                                                "textureCoordsOut = textureCoordsIn.xy * textureScaleFactor;" +
                                                "}";
        
        /// <summary>
        /// Outputs the color varying that the rasterizer interpolated from the vertex stage.
        /// </summary>
        public const string VERTEXCOLOR_FS = "precision mediump float;" +
                                            "varying vec4 color;" +
                                            "void main(void) {" +
                                            "gl_FragColor = color;" +
                                            "}";

        /// <summary>
        /// Hands vertexColor to the color varying, which the rasterizer blends across each
        /// triangle. A triangle with red, green and blue corners therefore shades smoothly between
        /// them.
        /// </summary>
        public const string VERTEXCOLOR_VS = "attribute vec3 vertexPosition;" +
                                            "attribute vec4 vertexColor;" +

                                            "uniform mat4 modelViewMatrix;" +
                                            "uniform mat4 projectionMatrix;" +

                                            "varying vec4 color;" +

                                            "void main(void) {" +
                                            "gl_Position = projectionMatrix * modelViewMatrix * vec4(vertexPosition, 1.0);" +
                                            "color = vertexColor;" +
                                            "}";
    }
}
