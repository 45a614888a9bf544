// Stand-in for Mono.Android's Android.Graphics.Paint (no Android here): how a view draws its text; it holds its
// shader.
namespace Android.Graphics
{
    public class Paint
    {
        Shader _shader;

        public Shader SetShader(Shader shader)
        {
            _shader = shader;
            return shader;
        }

        public Shader GetShader() => _shader;
    }
}
