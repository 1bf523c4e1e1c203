/*
 * Handles an HL7 v2.4 RAS^O17 message through the single DoProcess entry point, reading only the
 * first ORDER group. The placer order number picks the path. Any value other than "-1" turns each
 * RXA repetition into an ExecDTO, resolving the nurse numbers and the parent order through
 * DataFactory before saving each record. The value "-1" instead builds one VitalSignsEntity from
 * the PID, PV1, the first RXA and every OBX observation, then writes it with two DataFactory calls
 * inside a TransactionScope. Success returns an empty string, and invalid content is reported by
 * throwing.
 */
using IxviTra.Adapter.BizComponent.Base;
using NHapi.Base.Model;
using IL.Common;
using NHapi.Model.V24.Group;
using NHapi.Model.V24.Message;
using NHapi.Model.V24.Segment;
using SI.Common;
using System;
using System.Data.SqlTypes;
using System.Transactions;
using NHapi.Model.V24.Datatype;

namespace IxviTra.Adapter.BizComponent.RAS
{
    /// <summary>
    /// Implements IBizComponent by overriding DoProcess and keeps no state of its own beyond the
    /// database accessor it gets from BaseBizComponent.
    /// </summary>
    public class BizComponent_RAS : BaseBizComponent, IBizComponent
    {
        /// <summary>
        /// Re-exposes the base ctx as an Enterprise Library Database so the medication path can
        /// pass it to DataFactory.GetEmpNo; the vital-signs path opens its own Sql object instead.
        /// </summary>
        protected new Microsoft.Practices.EnterpriseLibrary.Data.Database ctx { get { return base.ctx; } }
        public BizComponent_RAS()
        {

        }

        /// <summary>
        /// The as cast gives null for any other message type and rasMsg is used straight away, so
        /// only RAS_O17 messages may be routed here.
        /// </summary>
        public override string DoProcess(IMessage m)
        {
            RAS_O17 rasMsg = m as RAS_O17;
            // Only ORDER(0) is read, so any further ORDER groups in the message have no effect.
            ORC orc=rasMsg.GetORDER(0).ORC;

            string itemNo = orc.PlacerOrderNumber.EntityIdentifier.Value;
            string fillOrderNumber = orc.FillerOrderNumber.EntityIdentifier.Value;
            // The entering location's description becomes ExecLoc on every administration record
            // saved below.
            string orgnizationId = orc.EntererSLocation.LocationDescription.Value;

            // "-1" marks a vital-signs report; a null placer number also differs from "-1" and
            // therefore takes the medication path.
            if (itemNo != "-1") //非-1，用药查询扩展信息
            {

                // One ExecDTO is built and saved per RXA repetition; with zero repetitions nothing
                // is saved and the method still returns an empty string.
                for (int i = 0; i < rasMsg.GetORDER(0).RXARepetitionsUsed; i++)
                {
                    RXA rxa = rasMsg.GetORDER(0).GetRXA(i);

                    // The give sub-ID counter is stored as MepID on the record.
                    string agentId = rxa.GiveSubIDCounter.Value;
                    // The administration start time becomes ExecuteTime.
                    DateTime dateStart = rxa.DateTimeStartOfAdministration.TimeOfAnEvent.GetAsDate();
                    DateTime dateEnd = rxa.DateTimeStartOfAdministration.TimeOfAnEvent.GetAsDate();
                    string medicationBarcode = rxa.AdministeredCode.Identifier.Value;
                    string medicationName = rxa.AdministeredCode.Text.Value;
                    // The administered amount is passed on as text in ExecQty without being
                    // parsed.
                    string volume = rxa.AdministeredAmount.Value;


                    //*************2个执行护士姓名**************///
                    string execUserId1 = rxa.GetAdministeringProvider(0).IDNumber.Value;
                    // The incoming provider ID is swapped for an employee number looked up through
                    // ctx. The display name takes the given name and falls back to the surname
                    // when the given name is blank or whitespace, so a blank given name with
                    // surname "X" gives "X".
                    execUserId1 = DataFactory.GetEmpNo(ctx, execUserId1);
                    string execFamilyName1 = rxa.GetAdministeringProvider(0).FamilyName.Surname.Value;
                    string execName1 = rxa.GetAdministeringProvider(0).GivenName.Value;
                    string execUserName1 = string.IsNullOrWhiteSpace(execName1) ? execFamilyName1 : execName1;

                    // The second administering provider is resolved the same way as the first.
                    string execUserId2 = rxa.GetAdministeringProvider(1).IDNumber.Value;
                    execUserId2 = DataFactory.GetEmpNo(ctx, execUserId2);
                    string execFamilyName2 = rxa.GetAdministeringProvider(1).FamilyName.Surname.Value;
                    string execName2 = rxa.GetAdministeringProvider(1).GivenName.Value;
                    string execUserName2 = string.IsNullOrWhiteSpace(execName2) ? execFamilyName2 : execName2;

                    string execUserId3 = rxa.GetAdministeringProvider(2).IDNumber.Value;//护士工号
                    string execUserName3 = rxa.GetAdministeringProvider(2).GivenName.Value;//保存可能为空
                    string execTagId = rxa.GetSubstanceTreatmentRefusalReason(0).Text.Value;//以Text值为准

                    ExecDTO execEntity = new ExecDTO();

                    execEntity.ItemNo = itemNo;
                    execEntity.ExecQty = volume;
                    execEntity.ExecuteTime = dateStart;
                    execEntity.ExecuteUserId1 = execUserId1;
                    execEntity.ExecuteUserName1 = execUserName1;
                    execEntity.ExecuteUserId2 = execUserId2;
                    execEntity.ExecuteUserName2 = execUserName2;                       
                    execEntity.MepID = agentId;
                    execEntity.ExecTagId = execTagId;
                    execEntity.ExecTagName = execTagId;
                    // Status is "1" (normal) when no refusal reason text came, else "2"
                    // (abnormal); the refusal text itself is kept as ExecTagId and ExecTagName.
                    execEntity.ExecStatus = string.IsNullOrEmpty(execTagId) ? "1" : "2"; //状态（1：正常，2：异常）
                    execEntity.ExecLoc = orgnizationId;
                    // The parent order is looked up before saving. A null or empty result throws,
                    // which stops processing at this repetition, so later RXA repetitions are
                    // never reached.
                    execEntity.OrderNo = DataFactory.GetOrderNoByItemNo(execEntity.ItemNo);

                    if (string.IsNullOrEmpty( execEntity.OrderNo))
                    {
                        throw new ArgumentNullException(string.Format("ItemNo:{0}  未查询到对应的OrderNo", itemNo));
                    }
                    DataFactory.ExecExpandMeditem(execEntity);

                }
            }
            else //-1新增体征信息
            {
                // A single entity is built per message, whatever the number of OBX segments.
                VitalSignsEntity vital = new VitalSignsEntity();

                // Only the first RXA is read here; it supplies the updating user and the take date
                // and time.
                RXA rxa = rasMsg.GetORDER(0).GetRXA(0);
                PV1 pv1 = rasMsg.PATIENT.PATIENT_VISIT.PV1;
                PID pid = rasMsg.PATIENT.PID;
                
                vital.UpdateUserId= rxa.GetAdministeringProvider(0).IDNumber.Value;
                
                string otherName = rxa.GetAdministeringProvider(0).GivenName.Value;
                vital.UpdateDate = rxa.DateTimeStartOfAdministration.TimeOfAnEvent.GetAsDate();
                // Bed, point of care and facility namespace fill both the Current* fields and the
                // plain BedNo, DepartNo and DivNo fields with the same values.
                vital.CurrentBedNo = pv1.AssignedPatientLocation.Bed.Value;
                vital.CurrentDepartNo = pv1.AssignedPatientLocation.PointOfCare.Value;
                vital.CurrentDivNo = pv1.AssignedPatientLocation.Facility.NamespaceID.Value;
                vital.VisitNo = pv1.VisitNumber.ID.Value;
                vital.BedNo = pv1.AssignedPatientLocation.Bed.Value;
                // The chart number comes from the first patient identifier.
                vital.ChartNo = pid.GetPatientIdentifierList(0).ID.Value;
                vital.DepartNo = pv1.AssignedPatientLocation.PointOfCare.Value;
                vital.DivNo = pv1.AssignedPatientLocation.Facility.NamespaceID.Value;
                // InfantFlag comes from the first alternate patient ID. int.Parse throws on null
                // or non-numeric text such as "A1", and that case is stored as 0.
                try
                {
                    vital.InfantFlag = int.Parse(pid.GetAlternatePatientIDPID(0).ID.Value);
                }
                catch (Exception)
                {
                    vital.InfantFlag = 0;
                }
                // Only the given name component is used for PtName.
                vital.PtName = pid.GetPatientName(0).GivenName.Value;

                vital.Type = 1;//普通

                // Only a temperature observation (code 1) sets this value. When it stays empty, it
                // is filled from the RXA start time after the loop.
                string takeTimePoint = string.Empty;

                // Observations are applied in message order, so a later OBX of the same type
                // overwrites an earlier one. For example, two pulse segments with 80 then 90 leave
                // Pulse at 90.
                for (int i = 0; i < rasMsg.GetORDER(0).OBSERVATIONRepetitionsUsed; i++)
                {
                    OBX obx = rasMsg.GetORDER(0).GetOBSERVATION(i).OBX;
                    DateTime dateTimeOfTheObservation = obx.DateTimeOfTheObservation.TimeOfAnEvent.GetAsDate();
                    string valueType = obx.ValueType.Value.ToString();//取出数据类型
                    string vitalTypeId = obx.ObservationIdentifier.Identifier.Value;//取出观察标识符
                    string checkValue = string.Empty;
                    // Only the ST and NM value types are accepted, and any other type aborts the
                    // whole message. If the data object is not of the matching class, checkValue
                    // stays empty and the numeric conversions below then throw.
                    switch (valueType)
                    {
                        case "ST":
                            {
                                if (obx.GetObservationValue(0).Data is ST)
                                {
                                    checkValue = StrHelepr.Obj2StrTrim((obx.GetObservationValue(0).Data as ST).Value);
                                }
                                break;
                            }
                        case "NM":
                            {
                                if (obx.GetObservationValue(0).Data is NM)
                                {
                                    checkValue = StrHelepr.Obj2StrTrim((obx.GetObservationValue(0).Data as NM).Value);
                                }
                                break;
                            }
                        default:
                            throw new Exception("消息内容不符规范：传入的数据值类型不正确。");
                    }

                    // Identifiers not listed here fall to default and are ignored, but only after
                    // their value type has passed the check above.
                    switch (vitalTypeId)
                    {
                        //体温
                        case "1":
                            {
                                // The alternate identifier must hold an integer collection-method
                                // code, because it is read with int.Parse.
                                if (obx.ObservationIdentifier.AlternateIdentifier.Value == null
                                    && obx.ObservationIdentifier.AlternateText.Value == null)
                                {
                                    throw new Exception("消息内容不符规范：传入的体温采集方式代码和名称为空。");
                                }
                                vital.TemperatureType = int.Parse(obx.ObservationIdentifier.AlternateIdentifier.Value);//设置体温采集方式ID
                                // Convert.ToDecimal uses the current culture, so a value such as
                                // "36.5" depends on a culture with '.' as its decimal separator;
                                // an empty value throws FormatException.
                                vital.Temperature = Convert.ToDecimal(checkValue);
                                DateTime temp = obx.DateTimeOfTheObservation.TimeOfAnEvent.GetAsDate();
                                // The time of day comes from the OBX observation time and is
                                // formatted with the culture's long time pattern.
                                takeTimePoint = temp.ToLongTimeString();
                                break;
                            }

                        //脉搏
                        case "2":
                            {
                                vital.Pulse = Convert.ToDecimal(checkValue);
                                break;
                            }

                        //呼吸
                        case "3":
                            {

                                vital.Respiration = Convert.ToDecimal(checkValue);
                                break;
                            }

                        //血压
                        case "4":
                            {
                                // The value must split into exactly two parts on '/'. "120/80"
                                // gives Systolic 120 and Diastolic 80, while "120" or "120/80/1"
                                // is rejected.
                                if (checkValue.Split('/').Length != 2)
                                    throw new Exception("消息内容不符规范：传入的降温/血压数据不满足降温、血压数据格式【xx/yy】要求。");
                                string[] systolicAndDiastolic = checkValue.Split('/');
                                 vital.Systolic = Convert.ToDecimal(systolicAndDiastolic[0]);
                                 vital.Diastolic = Convert.ToDecimal(systolicAndDiastolic[1]);
                                 break;
                            }
                        // Either the code or the text must be present, but only the alternate
                        // identifier (the sub-item code) is stored; checkValue is not used for
                        // intake.
                        case "5"://入量(Input)
                            {
                                if(string.IsNullOrEmpty(obx.ObservationIdentifier.AlternateIdentifier.Value)
                                    && string.IsNullOrEmpty(obx.ObservationIdentifier.AlternateText.Value))
                                {
                                    throw new Exception("消息内容不符规范：入量子项代码和名称为空。");
                                }
                                vital.Input = obx.ObservationIdentifier.AlternateIdentifier.Value;
                                break;
                            }
                        case "6"://出量
                            {
                                if (string.IsNullOrEmpty(obx.ObservationIdentifier.AlternateIdentifier.Value)
                                    && string.IsNullOrEmpty(obx.ObservationIdentifier.AlternateText.Value))
                                {
                                    throw new Exception("消息内容不符规范：出量子项代码和名称为空。");
                                }
                                // Codes 6 and 15 both write Output, so whichever of them comes
                                // later in the message wins.
                                vital.Output = obx.ObservationIdentifier.AlternateIdentifier.Value;
                                break;
                            }
                        //体温1（降温）
                        case "7":
                            {
                                // "38.5/37.2" sets Temperature to 38.5 and TempAfterCooling to
                                // 37.2. This overwrites any Temperature from code 1 that appeared
                                // earlier in the message.
                                if (checkValue.Split('/').Length != 2)
                                    throw new Exception("消息内容不符规范：传入的降温/血压数据不满足降温、血压数据格式【xx/yy】要求。");
                                string[] temperatureAndCooling = checkValue.Split('/');
                                vital.Temperature = Convert.ToDecimal(temperatureAndCooling[0]);
                                vital.TempAfterCooling = Convert.ToDecimal(temperatureAndCooling[1]);
                                break;
                            }
                        case "8"://身高
                            {
                                // Height, weight, stool and urine are kept as text without any
                                // numeric conversion.
                                vital.Height = checkValue;
                                break;
                            }
                        case "9"://体重
                            {
                                vital.Weight = checkValue;
                                break;
                            }
                        case "10"://大便
                            {
                                vital.Stool = checkValue;
                                break;
                            }
                        case "11"://尿量
                            {
                                vital.Urine = checkValue;
                                break;
                            }
                        case "12"://心率
                            {
                                vital.HeartRate = Convert.ToDecimal(checkValue);
                                break;
                            }
                        //事件（latex过敏）
                        case "13":
                            {
                                if (string.IsNullOrEmpty(obx.ObservationIdentifier.AlternateIdentifier.Value)
                                    && string.IsNullOrEmpty(obx.ObservationIdentifier.AlternateText.Value))
                                {
                                    throw new Exception("消息内容不符规范：事件子项代码和名称为空。");
                                }
                                // Both the event code and its text are stored, as Event and
                                // EventRemark.
                                vital.Event = obx.ObservationIdentifier.AlternateIdentifier.Value;
                                vital.EventRemark = obx.ObservationIdentifier.AlternateText.Value;
                                break;
                            }
                        //引流
                        case "15":
                            {
                                if (string.IsNullOrEmpty(obx.ObservationIdentifier.AlternateIdentifier.Value)
                                    && string.IsNullOrEmpty(obx.ObservationIdentifier.AlternateText.Value))
                                {
                                    throw new Exception("消息内容不符规范：引流量子项代码和名称为空。");
                                }

                                vital.Output = obx.ObservationIdentifier.AlternateIdentifier.Value;
                                break;
                            }

                        //孕周
                        case "26":
                            {
                                // An empty value leaves TimeOfPreg unchanged, and Convert.ToInt32
                                // rejects a decimal value such as "38.5".
                                if (checkValue != null && !string.IsNullOrEmpty(checkValue))
                                {
                                    vital.TimeOfPreg = Convert.ToInt32(checkValue);
                                }
                                break;
                            }

                        //哺乳天数
                        case "27":
                            {
                                if (checkValue != null && !string.IsNullOrEmpty(checkValue))
                                {
                                    vital.Lactation = Convert.ToInt32(checkValue);
                                }
                                break;
                            }
                        default:
                            break;

                    }
                }

                
                // The take date and time come from the RXA start, not from any OBX observation
                // time.
                DateTime dateTimeStartOfAdministration = rxa.DateTimeStartOfAdministration.TimeOfAnEvent.GetAsDate();
                vital.takeDateTime = dateTimeStartOfAdministration;

                // The fallback applies when no temperature observation with code 1 was processed.
                if (string.IsNullOrEmpty(takeTimePoint))
                {
                    takeTimePoint = dateTimeStartOfAdministration.ToLongTimeString();
                }
                vital.takeTimePoint = takeTimePoint;


                // Complete is reached only when both DataFactory calls return. Leaving the scope
                // through an exception disposes it uncompleted, so the ambient transaction rolls
                // back.
                using (var tran = new TransactionScope())
                {
                    Sql db = null;

                    // If the first construction throws, it is tried once more, and a second
                    // failure propagates out of the transaction scope.
                    try { db = new Sql("HealthCare"); }
                    catch { db = new Sql("HealthCare"); }

                   
                    { //插入新的体征数据
                        try
                        {
                            // The new vital-signs row is inserted first, and then the inpatient
                            // body record is updated from the same entity.
                            DataFactory.AddVitalSigns(db, vital);
                            DataFactory.UpdateInpPtBodyRecord(db, vital);
                        }
                        catch (Exception exception)
                        {
                            throw exception;
                        }
                        tran.Complete();
                    }
                }
            }
            // Both paths return an empty string; failures reach the caller only as exceptions.
            return string.Empty;     
        }
    }
}
