/*
 * Drives an Animator's parameters from single-string calls and saves which Animator it targets
 * through its base class's save and read hooks. Awake falls back to an Animator on the same
 * GameObject when none is assigned, and ReadFields replaces it with the stored one. The integer
 * and float setters pass one string to a Utils helper named for its separator, then share a parser
 * that logs bad input instead of throwing.
 */
using System;
using System.Globalization;
using UnityEngine;
using DraveRix;

namespace WelsaBex
{
    public class SPAnimatorWrapper : VeldeTorSerializeBaseV2
    {
        /// <summary>
        /// SaveFields and ReadFields must use this same key, or a saved reference is not found
        /// again.
        /// </summary>
        private const string Target_Animator_Save_Key = "TargetAnimator";

        public SPAnimatorWrapper(){

        }

        public Animator TargetAnimator {get;set;}

        /// <summary>
        /// An Animator that is already assigned is kept; if none is found on this GameObject, the
        /// property stays null.
        /// </summary>
        private void Awake(){
            if(TargetAnimator == null){
                TargetAnimator = GetComponent<Animator>();
            }
        }

        public override void SaveFields(){
            base.SaveFields();
            AddSerializeComponent(Target_Animator_Save_Key, TargetAnimator);
        }

        public override void ReadFields(){
            base.ReadFields();
            // The as cast gives null rather than an exception when the stored object is not an
            // Animator.
            TargetAnimator = GetSerializeComponent(Target_Animator_Save_Key) as Animator;
        }

        public void SetBoolTrue(string fieldName){
            TargetAnimator.SetBool(fieldName, true);
        }

        public void SetBoolFalse(string fieldName){
            TargetAnimator.SetBool(fieldName, false);
        }

        public void SetTrigger(string fieldName){
            TargetAnimator.SetTrigger(fieldName);
        }

        public void SetIntegerWithCommaSplit(string fieldNameAndValueStr){
            SetInteger(Utils.SeperateArgsWithComma(fieldNameAndValueStr));
        }

        public void SetIntegerWithColonSplit(string fieldNameAndValueStr){
            SetInteger(Utils.SeperateArgsWithColon(fieldNameAndValueStr));
        }

        public void SetIntegerWithAsteriskSplit(string fieldNameAndValueStr){
            SetInteger(Utils.SeperateArgsWithAsterisk(fieldNameAndValueStr));
        }

        /// <summary>
        /// Needs exactly two parts, name then value; for example, ["Speed","3"] sets Speed to 3. A
        /// third part, a non-numeric value or a null TargetAnimator each end in a logged error.
        /// </summary>
        private void SetInteger(string[] args){
            try{
                if(args == null || args.Length != 2){
                    throw new Exception("Illegal args");
                }

                // Parse uses the current culture and accepts only whole numbers, so "-2" works but
                // "3.5" throws and is logged.
                TargetAnimator.SetInteger(args[0], Int32.Parse(args[1]));
            }catch (Exception e) {
                Debug.LogError(e.ToString());
            }
        }

        public void SetFloatWithCommaSplit(string fieldNameAndValueStr){
            SetFloat(Utils.SeperateArgsWithComma(fieldNameAndValueStr));
        }

        public void SetFloatWithColonSplit(string fieldNameAndValueStr){
            SetFloat(Utils.SeperateArgsWithColon(fieldNameAndValueStr));
        }

        public void SetFloatWithAsteriskSplit(string fieldNameAndValueStr){
            SetFloat(Utils.SeperateArgsWithAsterisk(fieldNameAndValueStr));
        }

        /// <summary>
        /// Same two-part rule as SetInteger; the value is read with a dot, whatever the device's
        /// culture.
        /// </summary>
        private void SetFloat(string[] args){
            try{
                if(args == null || args.Length != 2){
                    throw new Exception("Illegal args");
                }

                TargetAnimator.SetFloat(args[0], Single.Parse(args[1], CultureInfo.InvariantCulture));
            }catch (Exception e) {
                Debug.LogError(e.ToString());
            }
        }
    }
}
