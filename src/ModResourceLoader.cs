/*
 * Loads an asset bundle embedded in the running assembly and takes colour-variant materials for
 * lox, wolf, neck, hare, drake and serpent out of it, keeping each in its own public field.
 * loadAssets has to run before any field is read: it fills assetBundle first and then calls one
 * Create method per creature. Each Create method loads materials by path under one shared root
 * folder. It passes each material through shaderReplacment.setProperValue with that material's own
 * shader name and stores whatever that call returns. Until loadAssets has finished, the fields are
 * still null.
 */
using ZallaTro;
using System;
using System.Linq;
using UnityEngine;
using System.Reflection;

namespace GarnoNo
{
    public class ModResourceLoader
    {
        /// <summary>
        /// Assigned once by loadAssets. Every Create method reads from it, so it has to be set
        /// before any of them runs.
        /// </summary>
        public AssetBundle assetBundle;

        /// <summary>
        /// Lox variants have three materials each (face, body and fur). The other creatures have
        /// one body material per variant.
        /// </summary>
        public Material loxFace_Default;
        public Material loxtBody_Default;
        public Material loxFur_Default;

        public Material loxFace_Albino;
        public Material loxtBody_Albino;
        public Material loxFur_Albino;

        public Material loxFace_Black;
        public Material loxtBody_Black;
        public Material loxFur_Black;

        public Material loxFace_Blond;
        public Material loxtBody_Blond;
        public Material loxFur_Blond;

        public Material loxFace_DarkBrown;
        public Material loxtBody_DarkBrown;
        public Material loxFur_DarkBrown;

        public Material loxFace_Ginger;
        public Material loxtBody_Ginger;
        public Material loxFur_Ginger;


        public Material wolfBody_Default;
        public Material wolfBody_Albino;
        public Material wolfBody_Black;
        public Material wolfBody_DarkBrown;
        public Material wolfBody_Grey;

        public Material neckBody_Default;
        public Material neckBody_Albino;
        public Material neckBody_Blue;
        public Material neckBody_DarkBlue;
        public Material neckBody_DarkGreen;

        public Material hareBody_Default;
        public Material hareBody_Albino;
        public Material hareBody_Black;
        public Material hareBody_DarkBlue;
        public Material hareBody_Ginger;

        public Material drakeBody_Default;
        public Material drakeBody_DarkBlue;
        public Material drakeBody_IceBlue;
        public Material drakeBody_Purple;
        public Material drakeBody_Red;


        public Material serpentBody_Default;
        public Material serpentBody_Albino;
        public Material serpentBody_Black;
        public Material serpentBody_Blue;
        public Material serpentBody_Green;
        public Material serpentBody_Red;

        /// <summary>
        /// Created together with the loader, so every material stored here goes through this single
        /// instance.
        /// </summary>
        public ShaderReplacment shaderReplacment = new ShaderReplacment();
        public void loadAssets()
        {
            // The bundle is found by a suffix match on the embedded resource names.
            // GetAssetBundleFromResources throws unless exactly one name matches.
            this.assetBundle = GetAssetBundleFromResources("furrandomizer");

            const string mainPath = "Assets/GarnoNo/";
            // temp starts as the default lox face material because CreateLoxMaterial uses the
            // value passed in directly for loxFace_Default. Every other Create method overwrites
            // its temp parameter before reading it, so for them this value has no effect.
            Material temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Default/lox_face.mat");

            // These calls do not depend on each other: each reads only assetBundle and the root
            // path, and writes only its own fields. An exception in one, though, stops all the
            // calls after it.
            CreateLoxMaterial(temp, mainPath);
            CreateWolfMaterial(temp, mainPath);
            CreateNeckMaterial(temp, mainPath);
            CreateHareMaterial(temp, mainPath);
            CreateDrakeMaterial(temp, mainPath);
            CreateSerpentMaterials(temp,mainPath);
            
        }

        /// <summary>
        /// Works through six variant folders in turn, loading face, body1 and fur1 for each and
        /// reusing temp as scratch. The first face material is not loaded here; it arrives as the
        /// parameter.
        /// </summary>
        private void CreateLoxMaterial(Material temp, String mainPath)
        {           
            //Default Lox
            this.loxFace_Default = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            // LoadAsset returns null when no material exists at the path. In that case temp.shader
            // throws on the next line, and the remaining loads in loadAssets are skipped.
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Default/lox_body1.mat");
            this.loxtBody_Default = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Default/lox_fur1.mat");
            this.loxFur_Default = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Albino Lox
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Albino/lox_face.mat");
            this.loxFace_Albino = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Albino/lox_body1.mat");
            this.loxtBody_Albino = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Albino/lox_fur1.mat");
            this.loxFur_Albino = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Black Lox
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Black/lox_face.mat");
            this.loxFace_Black = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Black/lox_body1.mat");
            this.loxtBody_Black = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Black/lox_fur1.mat");
            this.loxFur_Black = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Blond Lox
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Blonde/lox_face.mat");
            this.loxFace_Blond = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Blonde/lox_body1.mat");
            this.loxtBody_Blond = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Blonde/lox_fur1.mat");
            this.loxFur_Blond = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //DarkBrown Lox
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/DarkBrown/lox_face.mat");
            this.loxFace_DarkBrown = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/DarkBrown/lox_body1.mat");
            this.loxtBody_DarkBrown = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/DarkBrown/lox_fur1.mat");
            this.loxFur_DarkBrown = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Ginger Lox
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Ginger/lox_face.mat");
            this.loxFace_Ginger = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Ginger/lox_body1.mat");
            this.loxtBody_Ginger = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Lox/Ginger/lox_fur1.mat");
            this.loxFur_Ginger = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
        }

        /// <summary>
        /// Loads the same file name, wolfMat.mat, from five variant folders, so only the folder
        /// segment of each path differs. The temp argument is replaced before it is read.
        /// </summary>
        private void CreateWolfMaterial(Material temp, String mainPath)
        {       
            //Default Wolf Material 
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Wolf/Default/wolfMat.mat");
            this.wolfBody_Default = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Albino Wolf Material 
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Wolf/Albino/wolfMat.mat");
            this.wolfBody_Albino = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Black Wolf Material 
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Wolf/Black/wolfMat.mat");
            this.wolfBody_Black = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //DarkBrown Wolf Material 
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Wolf/DarkBrown/wolfMat.mat");
            this.wolfBody_DarkBrown = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Grey Wolf Material 
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Wolf/Grey/wolfMat.mat");
            this.wolfBody_Grey = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

        }

        /// <summary>
        /// Loads neck1.mat from five variant folders, writing one neckBody field per folder. The
        /// temp argument is not used.
        /// </summary>
        private void CreateNeckMaterial(Material temp, String mainPath)
        {
            //Default Neck Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Neck/Default/neck1.mat");
            this.neckBody_Default = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Albino Neck Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Neck/Albino/neck1.mat");
            this.neckBody_Albino = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Blue Neck Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Neck/Blue/neck1.mat");
            this.neckBody_Blue = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //DarkBlue Neck Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Neck/DarkBlue/neck1.mat");
            this.neckBody_DarkBlue = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //DarkGreen Neck Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Neck/DarkGreen/neck1.mat");
            this.neckBody_DarkGreen = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
        }

        /// <summary>
        /// Loads Hare_mat1.mat from five variant folders into the hareBody fields. The same
        /// missing-asset rule applies here: a null load throws on its shader access.
        /// </summary>
        private void CreateHareMaterial(Material temp, String mainPath)
        {
            //Default Hare Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Hare/Default/Hare_mat1.mat");
            this.hareBody_Default = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Albino Hare Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Hare/Albino/Hare_mat1.mat");
            this.hareBody_Albino = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Black Hare Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Hare/Black/Hare_mat1.mat");
            this.hareBody_Black = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //DarkBlue Hare Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Hare/DarkBlue/Hare_mat1.mat");
            this.hareBody_DarkBlue = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Ginger Hare Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Hare/Ginger/Hare_mat1.mat");
            this.hareBody_Ginger = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
        }

        /// <summary>
        /// Every drake variant uses the file name Hatchling_mountain_mat1.mat, and the folder alone
        /// tells the variants apart. Unlike the other creatures, the drake set has no Albino
        /// folder.
        /// </summary>
        private void CreateDrakeMaterial(Material temp, String mainPath)
        {
            //Default Drake Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Drake/Default/Hatchling_mountain_mat1.mat");
            this.drakeBody_Default = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //DarkBlue Drake Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Drake/DarkBlue/Hatchling_mountain_mat1.mat");
            this.drakeBody_DarkBlue = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //IceBlue Drake Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Drake/IceBlue/Hatchling_mountain_mat1.mat");
            this.drakeBody_IceBlue = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Purple Drake Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Drake/Purple/Hatchling_mountain_mat1.mat");
            this.drakeBody_Purple = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Red Drake Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Drake/Red/Hatchling_mountain_mat1.mat");
            this.drakeBody_Red = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
        }

        /// <summary>
        /// Loads SeaSerpent_mat1.mat from six variant folders, which makes this the largest
        /// single-material set. It runs last, so a failure in any earlier Create method leaves all
        /// the serpent fields null.
        /// </summary>
        private void CreateSerpentMaterials(Material temp, String mainPath)
        {
            //Default serpent Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Serpent/Default/SeaSerpent_mat1.mat");
            this.serpentBody_Default = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Albino serpent Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Serpent/Albino/SeaSerpent_mat1.mat");
            this.serpentBody_Albino = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Black serpent Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Serpent/Black/SeaSerpent_mat1.mat");
            this.serpentBody_Black = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Blue serpent Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Serpent/Blue/SeaSerpent_mat1.mat");
            this.serpentBody_Blue = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Green serpent Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Serpent/Green/SeaSerpent_mat1.mat");
            this.serpentBody_Green = shaderReplacment.setProperValue(temp, shader: temp.shader.name);

            //Red serpent Material
            temp = this.assetBundle.LoadAsset<Material>(mainPath + "Serpent/Red/SeaSerpent_mat1.mat");
            this.serpentBody_Red = shaderReplacment.setProperValue(temp, shader: temp.shader.name);
        }

        /// <summary>
        /// Finds the one manifest resource whose name ends with filename, opens it as a stream and
        /// hands that stream to AssetBundle.LoadFromStream.
        /// </summary>
        AssetBundle GetAssetBundleFromResources(string filename)
        {
            var execAssembly = Assembly.GetExecutingAssembly();

            // EndsWith matches a suffix, so a name with a namespace prefix in front of the file
            // name still resolves. Single throws InvalidOperationException when no name matches
            // and also when two or more do, so the suffix has to identify exactly one embedded
            // resource.
            var resourceName = execAssembly.GetManifestResourceNames()
                .Single(str => str.EndsWith(filename));

            // GetManifestResourceStream returns null for an unknown name, but Single has already
            // made sure the name exists.
            var stream = execAssembly.GetManifestResourceStream(resourceName);
            return AssetBundle.LoadFromStream(stream);
        }

    }
}
