/*
 * Rebinds materials whose shader names contain "Brivovel" to shaders found by name at runtime.
 * ReplaceShadersInObject walks every Renderer in an object and its children. fixMaterial filters
 * the shared materials, and setProperValue rewrites "Brivovel" to "Custom" and calls checkNaming
 * to adjust the prefix for particle shader families before Shader.Find. A target shader that
 * cannot be found is logged, and the material keeps its shader. findShadersByName separately fills
 * shaders with whichever shaderlist names Shader.Find resolves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZallaTro
{
    public class ShaderReplacment
    {
        public string[] shaderlist = {"Custom/AlphaParticle","Custom/Blob","Custom/Bonemass","Custom/Clouds","Custom/Creature","Custom/Decal","Custom/Distortion","Custom/Flow","Custom/FlowOpaque","Custom/Grass","Custom/GuiScroll","Custom/Heightmap","Custom/icon","Custom/InteriorSide","Custom/LitGui","Custom/LitParticles","Custom/mapshader","Custom/ParticleDecal","Custom/Piece","Custom/Player","Custom/Rug","Custom/ShadowBlob","Custom/SkyboxProcedural","Custom/SkyObject","Custom/StaticRock","Custom/Tar","Custom/Trilinearmap","Custom/UI/BGBlur","Custom/Vegetation","Custom/Water","Custom/WaterBottom","Custom/WaterMask","Custom/Yggdrasil","Custom/Yggdrasil/root","Hidden/BlitCopyHDRTonemap","Hidden/Dof/DepthOfFieldHdr","Hidden/Dof/DX11Dof","Hidden/Internal-Loading","Hidden/Internal-UIRDefaultWorld","Hidden/SimpleClear","Hidden/SunShaftsComposite","Lux Lit Particles/ Bumped","Lux Lit Particles/ Tess Bumped","Particles/Standard Surface2","Particles/Standard Unlit2","Standard TwoSided","ToonDeferredShading2017","Unlit/DepthWrite","Unlit/Lighting", };
        /// <summary>
        /// Filled only by findShadersByName. Calling it twice adds each shader again.
        /// </summary>
        public List<Shader> shaders = new ();

        public void findShadersByName()
        {
            foreach (string s in shaderlist)
            {
                Shader shader = Shader.Find(s);
                if (shader != null)
                    shaders.Add(shader);
            }
        }
        
        public void ReplaceShadersInObject(GameObject gameObject)
        {
            // Does nothing when IsDedicated reports a dedicated server.
            if(new ZNet().IsDedicated()) return;
            if (gameObject == null) return;

            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
            if (renderers == null || renderers.Length == 0) return;

            foreach (Renderer renderer in renderers)
            {
                // These are shared materials, so changing a shader here affects every renderer
                // that uses the same material, not only this object.
                Material[] shared = renderer.sharedMaterials;
                if (shared == null || shared.Length == 0) continue;
                fixMaterial(shared);
            }
        }

        private void fixMaterial(Material[] shared)
        {
            foreach (Material material in shared)
            {
                if (material == null) continue;
                Shader shader = material.shader;
                if (shader == null) continue;
                string shaderName = shader.name;
                // Only non-Standard shaders whose names contain "Brivovel" reach setProperValue.
                if (shaderName == "Standard") continue;
                if(!shaderName.Contains("Brivovel")) continue;
                setProperValue(material, shaderName);
            }
        }

        public Material setProperValue(Material material, string shader)
        {
            // Replaces every "Brivovel" occurrence. For example, "Brivovel/Creature" becomes
            // "Custom/Creature" and is looked up as is.
            string customName = shader.Replace("Brivovel", "Custom");
            customName = checkNaming(customName);
            Shader customShader = Shader.Find(customName);
            if (customShader == null)
            {
                Debug.LogWarning("Shader not found " + customName);
                return material;
            }

            material.shader = customShader;
            return material;
        }

        /// <summary>
        /// Each branch starts again from the input name, so a later matching branch overwrites an
        /// earlier one. Example: "Custom/ Tess Bumped" matches both Bumped branches and becomes
        /// "Lux Lit Particles/ Tess Bumped". "Custom/Standard Surface2" becomes "Particles/Standard
        /// Surface".
        /// </summary>
        private string checkNaming(string name)
        {
            string proper = name;
            if (name.Contains("Bumped"))
            {
                proper = name.Replace("Custom", "Lux Lit Particles");
            }

            if (name.Contains("Tess Bumped"))
            {
                proper = name.Replace("Custom", "Lux Lit Particles");
            }

            if (name.Contains("Standard Surface"))
            {
                proper = name.Replace("Custom", "Particles");
                proper = proper.Replace("Standard Surface2", "Standard Surface");
            }

            if (name.Contains("Standard Unlit"))
            {
                // Normalises both spellings to the "2" suffix: "Standard Unlit" becomes "Standard
                // Unlit2". "Standard Unlit2" first becomes "Standard Unlit22" and is then folded
                // back to "Standard Unlit2".
                proper = name.Replace("Custom", "Particles");
                proper = proper.Replace("Standard Unlit", "Standard Unlit2");
                proper = proper.Replace("Standard Unlit22", "Standard Unlit2");
            }
            return proper;
        }
    }
}
