// Stand-in for ALINE's Drawing.Draw and Drawing.CommandBuilder (Drawing): nothing is drawn. The
// builders keep their scope state (local-space matrix, line width) so nested `using` scopes push and
// pop as with the real thing; each draw call counts itself and is otherwise dropped.
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace Drawing
{
    public static class Draw
    {
        /// <summary>Builder for gizmos drawn in the game view.</summary>
        public static readonly CommandBuilder ingame = new CommandBuilder();

        /// <summary>Builder for this frame's editor gizmos.</summary>
        public static readonly CommandBuilder editor = new CommandBuilder();

        public static CommandBuilder.Scope InLocalSpace(Transform transform) => editor.InLocalSpace(transform);

        public static void WireMesh(Mesh mesh) => editor.WireMesh(mesh);
    }

    public sealed class CommandBuilder
    {
        readonly Stack<Matrix4x4> _matrices = new Stack<Matrix4x4>();
        readonly Stack<float> _lineWidths = new Stack<float>();

        public Matrix4x4 CurrentMatrix => _matrices.Count > 0 ? _matrices.Peek() : Matrix4x4.identity;
        public float CurrentLineWidth => _lineWidths.Count > 0 ? _lineWidths.Peek() : 1f;

        /// <summary>Number of shapes asked for (and dropped, since nothing is drawn).</summary>
        public int CommandCount { get; private set; }

        /// <summary>Ends a scope when disposed.</summary>
        public readonly struct Scope : IDisposable
        {
            readonly Action _end;

            internal Scope(Action end)
            {
                _end = end;
            }

            public void Dispose()
            {
                _end?.Invoke();
            }
        }

        public Scope InLocalSpace(Transform transform)
        {
            _matrices.Push(transform != null ? transform.localToWorldMatrix : Matrix4x4.identity);
            return new Scope(() => _matrices.Pop());
        }

        public Scope WithLineWidth(float pixels)
        {
            _lineWidths.Push(pixels);
            return new Scope(() => _lineWidths.Pop());
        }

        public void Line(Vector3 a, Vector3 b, Color color) => CommandCount++;

        public void CatmullRom(List<Vector3> points, Color color) => CommandCount++;

        public void Label2D(Vector3 position, string text, Color color) => CommandCount++;

        public void WireSphere(Vector3 position, float radius) => CommandCount++;

        public void WireSphere(Vector3 position, float radius, Color color) => CommandCount++;

        public void PlaneWithNormal(Vector3 center, Quaternion rotation, float2 size, Color color) => CommandCount++;

        public void SolidCircle(Vector3 center, Vector3 normal, float radius, Color color) => CommandCount++;

        public void WireMesh(Mesh mesh) => CommandCount++;
    }
}
