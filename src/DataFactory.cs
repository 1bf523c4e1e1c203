/*
 * Marks medication expansion records as executed in the HealthCare database and writes the charge
 * rows that go with them, with extra helpers that store vital signs and patient body records.
 * ExecExpandMeditem reads the pair item number and planned time of one record and collects every
 * unexecuted record that shares both. For each record it then updates MedExpanItem, MedExpanOrder,
 * MedOrder and MedItem, and SaveExpandItemCharge builds charge rows from patient data, order-item
 * charges and material charges. The helpers share one Sql object, and each clears its Command
 * before adding its own statement, so calls must run one after another. All writes for a group run
 * inside one TransactionScope with a five-minute timeout, and usage code 8001 also reverses
 * earlier charges through ExpandHelper.
 */
using IL.Common;
using IxviTra.Adapter.BizComponent.Base;
using IxviTra.Adapter.ReceiveToSIModel;
using Microsoft.Practices.EnterpriseLibrary.Data;
using SI.Common;
using SI.Common.Expand;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Transactions;

namespace IxviTra.Adapter.BizComponent.RAS
{
    /// <summary>
    /// Holds only static methods. The database methods either create a Sql object on "HealthCare"
    /// or take one from the caller, and send one statement at a time through its Command.
    /// </summary>
    class DataFactory
    {

        //更新状态
        public static void ExecExpandMeditem(ExecDTO model)
        {
            // Declared outside the try so that the object built in either branch stays in scope
            // for the rest of the method.
            Sql query = null;
            // Both branches build the same Sql("HealthCare"). If the first construction throws,
            // the catch tries once more, and an exception from that second try goes to the caller
            // before any query runs.
            try
            {
                query = new Sql("HealthCare");
            }
            catch
            {
                query = new Sql("HealthCare");
            }

            //查询未执行的配对的药品
            string sql = @"SELECT  i.PairItemNo,o.PreExecTime 
                    FROM HealthCare.dbo.MedExpanItem i 
                    INNER JOIN HealthCare.dbo.MedExpanOrder o ON o.RecordId = i.RecordId 
                    WHERE i.RecordId=@RecordId";

            // Clearing first makes sure the command holds only this SELECT. The same Sql object is
            // reused for every later statement in the method.
            query.Command.Clear();
            query.Command.Add(sql);
            // model.MepID picks out the single expansion record that started this call. The whole
            // group is found from this record's pair number and planned time.
            query.ParamByName("RecordId").SetString(model.MepID);

            // This read runs before the transaction scope opens, so it is not part of the
            // transaction that is committed later.
            DataTable dt = query.ExecuteQuery();

            // These start empty but are always overwritten or the method throws, so the second
            // query never runs with empty keys.
            string pairItemNo = string.Empty;
            string PreExecTime = string.Empty;

            // Only the first row is used. If the record is not found, the exception stops the
            // method before anything is written or any transaction is opened.
            if (dt != null && dt.Rows.Count > 0)
            {
                pairItemNo = StrHelepr.Obj2StrTrim(dt.Rows[0]["PairItemNo"]);
                PreExecTime = StrHelepr.Obj2StrTrim(dt.Rows[0]["PreExecTime"]);
            }
            else
            {
                throw new Exception(string.Format("recodeID为{0}未找到对应的展开记录", model.MepID));
            }
            // Collects every item in the same pair group with the same planned time whose
            // ExecStatus is still 0. For example, if record A has PairItemNo P and time T, records
            // B and C with P and T that are still 0 are executed in the same call. If A itself is
            // no longer 0, it is left out.
            sql = @"SELECT  i.*
                    FROM HealthCare.dbo.MedExpanItem i 
                    INNER JOIN HealthCare.dbo.MedExpanOrder o ON o.RecordId = i.RecordId 
                    WHERE i.PairItemNo=@PairItemNo AND o.PreExecTime=@PreExecTime AND i.ExecStatus=0";

            // The command is cleared again so the second SELECT replaces the first. The new
            // parameters are then bound to the values read above.
            query.Command.Clear();
            query.Command.Add(sql);
            query.ParamByName("PairItemNo").SetString(pairItemNo);
            // PreExecTime is passed as the trimmed text read by the first query, not as a DateTime
            // value.
            query.ParamByName("PreExecTime").SetString(PreExecTime);

            // Rows are mapped to MedExpanItemEntity objects. The loop below works through this
            // list in the order it comes back.
            var meds = query.ExecuteQuery().List<MedExpanItemEntity>();
            // TransactionScopeOption.Required joins an ambient transaction if one exists, and
            // otherwise starts a new one that may last up to five minutes. Any exception before
            // trs.Complete() leaves the scope uncompleted, so Dispose rolls back every update and
            // charge insert made in it, including those from helpers that share this query.
            using (TransactionScope trs = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 5, 0)))
            {
                // An empty group writes nothing, but the scope is still completed further down.
                if (meds.Any())
                {
                    // The steps run in a fixed order for each item: expand item, expand order,
                    // order, order item, then charges. SaveExpandItemCharge reads the ExecuteTime
                    // that the first step has just written.
                    foreach (var med in meds)
                    {
                        //更新医嘱执行表的状态
                        ExecMedExpanItem(query, model, med.RecordId);

                        //更新医嘱执行表的状态
                        ExecMedExpanOrder(query, model, med.RecordId);

                        //更新医嘱表
                        ExecMedOrder(query, model, med.OrderNo);

                        //更新医嘱项目表
                        ExecMedItem(query, model, med.ItemNo);
                        //保存执行费用
                        SaveExpandItemCharge(query, model, StrHelepr.Obj2StrTrim(med.RecordId));
                    }

                    // Only the first item's UsageNo is checked, and the result applies to the
                    // whole group. When it equals "8001", charges already posted for the group's
                    // orders are reversed after the updates above.
                    if (meds[0].UsageNo == "8001")
                    {
                        // Joins item, order, visit, expansion order and expansion item so that
                        // each returned row has the visit type, chemo flag and total quantity
                        // needed to choose a reversal routine. The {0} placeholder is filled with
                        // the group's record ids below.
                        string sql2 = @"SELECT  i.ItemNo ,
                                        i.PairItemNo ,
                                        i.UsageNo ,
                                        i.Usage ,
                                        i.OrderNo ,
                                        i.OrderType ,
                                        v.VisitType ,
                                        i.IsChemo,
                                        i.TotDrugQty
                                FROM    HealthCare.dbo.MedItem i
                                        INNER JOIN HealthCare.dbo.MedOrder o ON o.OrderNo = i.OrderNo
                                        INNER JOIN HealthCare.dbo.VisitRecord v ON v.VisitNo = o.VisitNo
                                        INNER JOIN HealthCare.dbo.MedExpanOrder eo ON eo.OrderNo = o.OrderNo
                                        INNER JOIN HealthCare.dbo.MedExpanItem ei ON ei.RecordId = eo.RecordId
                                WHERE   ( i.OrderStatus != 16
                                          OR ( i.OrderStatus = 15
                                               AND i.TreatTime > GETDATE()
                                             )
                                        )
                                        AND ei.RecordId IN ({0})
                                --不是已取消,停止时间大于当前时间";
                        // Quotes each RecordId and joins them with commas. For example, ids 101
                        // and 102 become '101','102', which go inside the IN (...) list.
                        List<string> recordIds = meds.Select(n => string.Format("'{0}'", n.RecordId)).ToList<string>();
                        string recordIdList = string.Join(",", recordIds);
                        sql2 = string.Format(sql2, recordIdList);
                        query.Command.Clear();
                        query.Command.Add(sql2);
                        // Runs on the shared query object, which therefore now holds this SELECT
                        // instead of any earlier statement.
                        DataTable dtInfo = query.ExecuteQuery();

                        // With no matching rows no reversal is done, and the transaction still
                        // completes.
                        if (dtInfo.Rows.Count > 0)
                        {
                            foreach (DataRow dRow in dtInfo.Rows)
                            {
                                string ItemNo = StrHelepr.Obj2StrTrim(dRow["ItemNo"]);
                                string PairItemNo = StrHelepr.Obj2StrTrim(dRow["PairItemNo"]);
                                // Only rows whose ItemNo equals their own PairItemNo and is not
                                // blank are reversed. Other items in the pair group are skipped.
                                if (!string.IsNullOrWhiteSpace(ItemNo) && ItemNo == PairItemNo)
                                {
                                    // A new helper is made for each row. The shared query is
                                    // passed to every reversal call, so their work runs on the
                                    // same Sql object.
                                    ExpandHelper expand = new ExpandHelper();
                                    string orderType = StrHelepr.Obj2StrTrim(dRow["OrderType"]);
                                    string orderNo = StrHelepr.Obj2StrTrim(dRow["OrderNo"]);
                                    // TotDrugQty goes through string form to decimal. Text that
                                    // cannot be converted makes Convert.ToDecimal throw, which
                                    // abandons the whole transaction.
                                    decimal execQty = Convert.ToDecimal(StrHelepr.Obj2StrTrim(dRow["TotDrugQty"]));
                                    DataResult rtn = new DataResult();
                                    // Choosing the routine: OrderType other than "2" uses
                                    // ExpandDisposeCxByOrder. OrderType "2" with VisitType "04"
                                    // uses the emergency routine. Otherwise IsChemo "1" picks the
                                    // chemo routine, and anything else picks ExpandInCxByOrder.
                                    // For example, OrderType 2, VisitType 01, IsChemo 1 goes to
                                    // ExpandInChemoCxByOrder.
                                    if (orderType != "2")
                                    {
                                        // {门诊重新的输液药品取消执行,先冲消之前的费用}
                                        rtn = expand.ExpandDisposeCxByOrder(orderNo, execQty, null, query);
                                    }
                                    //{判断如果为药品则判断是否是急诊}
                                    else
                                    {
                                        // VisitType is read only for OrderType "2" rows, because
                                        // only they branch on emergency visits.
                                        string visittype = StrHelepr.Obj2StrTrim(dRow["VisitType"]);
                                        if (visittype == "04")
                                        {
                                            //{取消急诊执行的药品}
                                            rtn = expand.ExpandEmgDrugCxByOrder(orderNo, execQty, null, query);
                                        }
                                        else
                                        {
                                            // IsChemo must be exactly "1"; any other value,
                                            // including empty, picks the ordinary reversal.
                                            string IsChemo = StrHelepr.Obj2StrTrim(dRow["IsChemo"]);
                                            //{判断化疗药品取消执行的费用}
                                            if (IsChemo == "1")
                                            {
                                                rtn = expand.ExpandInChemoCxByOrder(orderNo, execQty, null, query);
                                            }
                                            else
                                            {
                                                rtn = expand.ExpandInCxByOrder(orderNo, execQty, null, query);
                                            }
                                        }
                                    }
                                    // One failed reversal throws. Because Complete has not been
                                    // called, the status updates and charge rows already made for
                                    // the group are rolled back too.
                                    if (!rtn.Success)
                                    {
                                        throw new Exception("插入展开记录失败:" + rtn.ErrorMsg);
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only when every update, charge insert and reversal has succeeded. Until
                // the scope is disposed after this call, nothing is committed.
                trs.Complete();
            }
        }

        /// <summary>
        /// 更新MedExpanItem
        /// </summary>
        /// <param name="query"></param>
        /// <param name="model"></param>
        static void ExecMedExpanItem(Sql query, ExecDTO model, int recordId)
        {
            // Reads a site parameter for site "0000". Only the value "1" turns on writing the
            // check columns. A missing row, any other value, or an error that GetParam logs and
            // turns into an empty string all leave them out.
            string isNeedChk = GetParam(query, "公用_展开记录是否需要核对", "0000");

            // The {0} slot sits inside the SET list. Text placed there must end with a comma,
            // because UpdateUser follows it. The SQL comment lines between them do not affect the
            // list.
            var updateSql = @"
                    UPDATE  HealthCare.dbo.MedExpanItem --WITH (ROWLOCK)
                    SET     StatusChangeUser = @StatusChangeUser , --医嘱状态改变人
                            StatusChangeTime = GETDATE() ,--医嘱状态改变时间
                            ExecStatus = @ExecStatus ,
                            Mark='Z',
                            {0}
                            --医嘱状态 0 已展开 1  已执行  2 取消执行（执行过程中出现CheckTime中存在的原因取消执行)  
							--3 挂起（医生停止后，护士未确认医嘱停止时，计划执行时间大于停止时间的展开记录 设置成挂起）
							--9 已删除（执行记录删除，使用场景，医生停止医嘱后，计划执行时
                            UpdateUser = @UpdateUser ,--最后修改人员
                            UpdateTime = GETDATE() ,--最后修改时间
                            ExecuteUserId1 = @ExecuteUserId1 ,--执行人工号1
                            ExecuteUserName1 = @ExecuteUserName1 ,--执行人姓名1
                            ExecuteUserId2 = @ExecuteUserId2 ,--执行人工号2
                            ExecuteUserName2 = @ExecuteUserName2,--执行人姓名2
			                ExecuteTime=@ExecuteTime,--执行时间
                            ExecTagId=@ExecTagId,--执行失败原因Id
                            ExecTagName=@ExecTagName,--执行失败原因 
                            ExecQty=@ExecQty  --执行量 
                    WHERE   RecordId =  @RecordId
                    ";
            // The status is turned into trimmed text, so success is detected by comparing it with
            // "1".
            string ExecStatus = StrHelepr.Obj2StrTrim(model.ExecStatus);

            // The placeholder must be filled before the text is added to the command. Both
            // branches format the string, so a literal {0} never reaches the database.
            if (isNeedChk == "1")
            {
                // The checker is recorded as the first executor, using the same @ExecuteUserId1
                // value, and the check time is the server's current time.
                updateSql = string.Format(updateSql, "CheckStatus=1,CheckUser=@ExecuteUserId1,CheckTime=GETDATE(),");
            }
            else
            {
                updateSql = string.Format(updateSql, "");
            }
            // GetParam above replaced the command text, so the UPDATE is added only now, after
            // that lookup.
            query.Command.Clear();
            query.Command.Add(updateSql);
            query.ParamByName("StatusChangeUser").SetString(model.ExecuteUserId1);
            query.ParamByName("UpdateUser").SetString(model.ExecuteUserId1);
            query.ParamByName("ExecuteUserId1").SetString(model.ExecuteUserId1);
            query.ParamByName("ExecuteUserName1").SetString(model.ExecuteUserName1);
            query.ParamByName("ExecuteUserId2").SetString(model.ExecuteUserId2);
            query.ParamByName("ExecuteUserName2").SetString(model.ExecuteUserName2);
            // SaveExpandItemCharge later reads this column back as the execution time of the
            // charge rows. This UPDATE must therefore run before the charges are saved.
            query.ParamByName("ExecuteTime").SetDateTime(model.ExecuteTime);
            // Only "1" counts as success, and the failure reason fields are then cleared to
            // DBNull. Any other value is stored as ExecStatus 2 with the model's reason id and
            // name. For example, an ExecStatus of "0" is saved as 2.
            if (ExecStatus.Equals("1"))//称功
            {
                query.ParamByName("ExecStatus").SetString(ExecStatus);
                query.ParamByName("ExecTagId").SetString(DBNull.Value);
                query.ParamByName("ExecTagName").SetString(DBNull.Value);
            }
            else
            {
                query.ParamByName("ExecStatus").SetString("2");
                query.ParamByName("ExecTagId").SetString(model.ExecTagId);
                query.ParamByName("ExecTagName").SetString(model.ExecTagName);
            }
            // ExecQty is passed as text, whatever its type in the model.
            query.ParamByName("ExecQty").SetString(model.ExecQty);
            query.ParamByName("InvNo").SetString(model.ExecLoc);
            // The int record id is bound through SetString, like the other identifiers in this
            // file.
            query.ParamByName("RecordId").SetString(recordId);
            // The number of affected rows is not checked, so a record id with no row passes
            // without error.
            query.ExecuteNonQuery();
        }


        /// <summary>
        ///  更新MedExpanOrder
        /// </summary>
        /// <param name="query"></param>
        /// <param name="model"></param>
        static void ExecMedExpanOrder(Sql query, ExecDTO model, int recordId)
        {
            // Sets the execution time from the model and the execution location on the expansion
            // order. The location name is looked up on the server by HealthCare.dbo.GetDepartName
            // from the same @ExecLoc.
            var updateSql = @"
                       UPDATE   HealthCare.dbo.MedExpanOrder  --WITH (ROWLOCK)
                                SET  
                                UpdateUser = @UpdateUser ,--最后修改人员
                                UpdateTime = GETDATE() ,--最后修改时间
                                ExecTime=@ExecTime, 
                                ExecLoc=@ExecLoc,
                                ExecLocName=HealthCare.dbo.GetDepartName(@ExecLoc)
                                WHERE RecordId=@RecordId
                        ";
            query.Command.Clear();
            query.Command.Add(updateSql);
            query.ParamByName("UpdateUser").SetString(model.ExecuteUserId1);
            // This uses the client-supplied ExecuteTime, while MedOrder below is stamped with the
            // server's GETDATE().
            query.ParamByName("ExecTime").SetDateTime(model.ExecuteTime);
            query.ParamByName("ExecLoc").SetString(model.ExecLoc);
            query.ParamByName("RecordId").SetString(recordId);
            query.ExecuteNonQuery();
        }


        /// <summary>
        /// Records the executor, location and server time on the order only while ExecUser is still
        /// null. Only the first executed item of an order is recorded, and later calls for the same
        /// order match no rows.
        /// </summary>
        static void ExecMedOrder(Sql query, ExecDTO model, string orderNo)
        {
            var updateSql = @"
                       UPDATE   HealthCare.dbo.MedOrder  --WITH (ROWLOCK)
                                SET ExecUser=@ExecUser,
                                UpdateUser = @UpdateUser ,--最后修改人员
                                UpdateTime = GETDATE() ,--最后修改时间
                                ExecTime=GETDATE(), 
                                ExecLoc=@ExecLoc
                                WHERE OrderNo=@OrderNo
                                and ExecUser is null
                        ";
            query.Command.Clear();
            query.Command.Add(updateSql);
            query.ParamByName("UpdateUser").SetString(model.ExecuteUserId1);
            query.ParamByName("ExecUser").SetString(model.ExecuteUserId1);
            query.ParamByName("ExecLoc").SetString(model.ExecLoc);
            query.ParamByName("OrderNo").SetString(orderNo);
            // Zero affected rows is a normal result here, because of the ExecUser IS NULL filter.
            query.ExecuteNonQuery();
        }


        /// <summary>
        /// Looks up EmpNo for an EmpCode through the Enterprise Library Database object instead of
        /// the Sql helper. When the lookup returns nothing or only whitespace, the code itself is
        /// returned. For example, an unknown code "A01" returns "A01".
        /// </summary>
        public static string GetEmpNo(Database ctx, string empCode)
        {
            string sql = @"SELECT EmpNo FROM HealthCare.dbo.Employee WHERE EmpCode=@EmpCode";
            DbCommand cmd = SqlDataAccess.DBGetSqlStringCommand(ctx, sql);
            ctx.AddInParameter(cmd, "EmpCode", DbType.String, empCode);
            // The scalar result is the first column of the first row. It is trimmed to text before
            // the blank check.
            string empNo = StrHelepr.Obj2StrTrim(SqlDataAccess.DBExecuteScalar(ctx, cmd));
            if (string.IsNullOrWhiteSpace(empNo))
            {
                empNo = empCode;
            }
            return empNo;
        }

        /// <summary>
        /// 更新MedItem
        /// </summary>
        /// <param name="query"></param>
        /// <param name="model"></param>
        /// <param name="itemNo"></param>
        static void ExecMedItem(Sql query, ExecDTO model, string itemNo)
        {
            // LongOrTempFlag decides both the new statuses and whether the status filter is added
            // to the WHERE clause below.
            string sql = @"select LongOrTempFlag from HealthCare.dbo.MedItem WHERE ItemNo=@ItemNo";
            query.Command.Clear();
            query.Command.Add(sql);
            query.ParamByName("ItemNo").SetString(itemNo);

            DataTable dt = query.ExecuteQuery();
            // A missing item throws ArgumentNullException with a message, which aborts the
            // caller's transaction.
            if (dt == null || dt.Rows.Count <= 0)
                throw new ArgumentNullException("未找到展开记录");
            string LongOrTempFlag = StrHelepr.Obj2StrTrim(dt.Rows[0][0]);

            // {1} receives the optional executor columns and {0} the optional extra filter. Rows
            // with TreatStatus 'C' are never updated, whatever the branch.
            sql = @"
                        UPDATE   HealthCare.dbo.MedItem
                                 SET OrderStatus=@OrderStatus
                                 ,TreatStatus=@TreatStatus
                                 ,UpdateUser = @UpdateUser
                                 ,UpdateTime = GETDATE()
                                 ,StatusChangeUser=@StatusChangeUser
                                 ,StatusChangeTime=GETDATE()
                                 {1}
                                 WHERE ItemNo=@ItemNo  {0} AND TreatStatus<>'C' 
                        ";
            // Flag "2" counts as long. Long orders get 15/D with no extra filter. Other orders are
            // updated only when OrderStatus is not '14' and TreatStatus is not 'D'.
            bool isLong = LongOrTempFlag == "2";
            // Executor columns are rewritten only when a second executor is given. With only
            // ExecuteUserId1 set, the item keeps its earlier executor values.
            bool empty = string.IsNullOrEmpty(model.ExecuteUserId2);
            sql = string.Format(sql, isLong ? "" : " AND OrderStatus<>'14' AND TreatStatus<>'D' ", empty ? "" : @",ExecuteUserId1=@ExecuteUserId1
                                 ,ExecuteUserName1=@ExecuteUserName1
                                 ,ExecuteUserId2=@ExecuteUserId2
                                 ,ExecuteUserName2=@ExecuteUserName2"
                );
            query.Command.Clear();
            query.Command.Add(sql);
            // For non-long orders the same rule as MedExpanItem applies: only "1" counts as
            // success.
            string ExecStatus = StrHelepr.Obj2StrTrim(model.ExecStatus);
            query.ParamByName("StatusChangeUser").SetString(model.ExecuteUserId1);
            query.ParamByName("UpdateUser").SetString(model.ExecuteUserId1);
            // Long orders ignore ExecStatus. For example, a long order with ExecStatus 0 still
            // gets 15/D, while a temporary one gets 18/12.
            if (isLong)
            {
                query.ParamByName("OrderStatus").SetString("15");
                query.ParamByName("TreatStatus").SetString("D");
            }
            else
            {
                // Successful temporary orders become 13/Y.
                if (ExecStatus.Equals("1"))
                {
                    query.ParamByName("OrderStatus").SetString("13");
                    query.ParamByName("TreatStatus").SetString("Y");
                }
                else
                {
                    query.ParamByName("OrderStatus").SetString("18");
                    query.ParamByName("TreatStatus").SetString("12");
                }
            }
            query.ParamByName("ItemNo").SetString(itemNo);
            query.ParamByName("ExecuteUserId1").SetString(model.ExecuteUserId1);
            query.ParamByName("ExecuteUserName1").SetString(model.ExecuteUserName1);
            query.ParamByName("ExecuteUserId2").SetString(model.ExecuteUserId2);
            query.ParamByName("ExecuteUserName2").SetString(model.ExecuteUserName2);
            query.ExecuteNonQuery();
        }




        /// <summary>
        /// Builds its own Sql object instead of taking the caller's, so it runs outside any command
        /// sequence the caller is building. It returns the first OrderNo found, or an empty string
        /// when the item does not exist.
        /// </summary>
        internal static string GetOrderNoByItemNo(string itemNo)
        {
            Sql query = null;
            try
            {
                query = new Sql("HealthCare");
            }
            catch
            {
                query = new Sql("HealthCare");
            }
            string sql = @"SELECT OrderNo FROM HealthCare.dbo.MedItem WHERE ItemNo=@ItemNo";
            query.Command.Clear();
            query.Command.Add(sql);

            query.ParamByName("ItemNo").SetString(itemNo);
            DataTable dt = query.ExecuteQuery();
            if (dt != null && dt.Rows.Count > 0)
            {
                return StrHelepr.Obj2StrTrim(dt.Rows[0][0]);
            }
            return string.Empty;
        }

        /// <summary>
        /// Inserts one vital-signs row on the caller's query. VitalSignsID is drawn from the
        /// database sequence Seq_VitalSigns_ID, so the model's own id is not used.
        /// </summary>
        internal static void AddVitalSigns(Sql query, VitalSignsEntity model)
        {
            string sql = @"INSERT   HealthCare.dbo.VitalSigns
                                ( VitalSignsID ,
                                  VisitNo ,
                                  Type ,
                                  takeDateTime ,
                                  takeTimePoint ,
                                  ChartNo ,
                                  InfantFlag ,
                                  DepartNo ,
                                  DivNo ,
                                  BedNo ,
                                  TemperatureType ,
                                  Temperature ,
                                  TempAfterCooling ,
                                  Pulse ,
                                  Respiration ,
                                  TempMax ,
                                  TempMaxAfterCooling ,
                                  HeartRate ,
                                  Event ,
                                  EventRemark ,
                                  Urine ,
                                  Stool ,
                                  Systolic ,
                                  Diastolic , 
                                  Input ,
                                  Output ,
                                  Weight ,
                                  Height , 
                                  PtName ,
                                  UpdateUserId ,
                                  UpdateDate ,
                                  CurrentDivNo ,
                                  CurrentDepartNo ,
                                  CurrentBedNo,
                                  TimeOfPreg,
                                  Lactation
                                )
                        VALUES  ( NEXT VALUE FOR HealthCare.dbo.Seq_VitalSigns_ID , -- VitalSignsID - varchar(10)
                                  @VisitNo ,
                                  @Type ,
                                  @takeDateTime ,
                                  @takeTimePoint ,
                                  @ChartNo ,
                                  @InfantFlag ,
                                  @DepartNo ,
                                  @DivNo ,
                                  @BedNo ,
                                  @TemperatureType ,
                                  @Temperature ,
                                  @TempAfterCooling ,
                                  @Pulse ,
                                  @Respiration ,
                                  @TempMax ,
                                  @TempMaxAfterCooling ,
                                  @HeartRate ,
                                  @Event ,
                                  @EventRemark ,
                                  @Urine ,
                                  @Stool ,
                                  @Systolic ,
                                  @Diastolic , 
                                  @Input ,
                                  @Output ,
                                  @Weight ,
                                  @Height , 
                                  @PtName ,
                                  @UpdateUserId ,
                                  @UpdateDate ,
                                  @CurrentDivNo ,
                                  @CurrentDepartNo ,
                                  @CurrentBedNo,
                                  @TimeOfPreg,
                                  @Lactation
                                )";
            // Clearing first keeps any earlier statement on the shared query from running again
            // with this insert.
            query.Command.Clear();
            query.Command.Add(sql);
            query.ParamByName("VisitNo").SetString(model.VisitNo);
            // Numeric fields are bound with typed setters (Int32, Decimal, DateTime), while text
            // fields use SetString.
            query.ParamByName("Type").SetInt32(model.Type);
            query.ParamByName("takeDateTime").SetDateTime(model.takeDateTime);
            query.ParamByName("takeTimePoint").SetString(model.takeTimePoint);
            query.ParamByName("ChartNo").SetString(model.ChartNo);
            query.ParamByName("InfantFlag").SetInt32(model.InfantFlag);
            query.ParamByName("DepartNo").SetString(model.DepartNo);
            query.ParamByName("DivNo").SetString(model.DivNo);
            query.ParamByName("BedNo").SetString(model.BedNo);
            query.ParamByName("TemperatureType").SetInt32(model.TemperatureType);
            query.ParamByName("Temperature").SetDecimal(model.Temperature);
            query.ParamByName("TempAfterCooling").SetDecimal(model.TempAfterCooling);
            query.ParamByName("Pulse").SetDecimal(model.Pulse);
            query.ParamByName("Respiration").SetDecimal(model.Respiration);
            query.ParamByName("TempMax").SetDecimal(model.TempMax);
            query.ParamByName("TempMaxAfterCooling").SetDecimal(model.TempMaxAfterCooling);
            query.ParamByName("HeartRate").SetDecimal(model.HeartRate);
            query.ParamByName("Event").SetString(model.Event);
            query.ParamByName("EventRemark").SetString(model.EventRemark);
            query.ParamByName("Urine").SetString(model.Urine);
            query.ParamByName("Stool").SetString(model.Stool);
            query.ParamByName("Systolic").SetDecimal(model.Systolic);
            query.ParamByName("Diastolic").SetDecimal(model.Diastolic);
            query.ParamByName("Systolic2").SetDecimal(model.Systolic2);
            query.ParamByName("Diastolic2").SetDecimal(model.Diastolic2);
            query.ParamByName("Systolic3").SetDecimal(model.Systolic3);
            query.ParamByName("Diastolic3").SetDecimal(model.Diastolic3);
            query.ParamByName("Systolic4").SetDecimal(model.Systolic4);
            query.ParamByName("Diastolic4").SetDecimal(model.Diastolic4);
            query.ParamByName("Input").SetString(model.Input);
            query.ParamByName("Output").SetString(model.Output);
            query.ParamByName("Weight").SetString(model.Weight);
            query.ParamByName("Height").SetString(model.Height);
            query.ParamByName("HospitalizationDays").SetInt32(model.HospitalizationDays);
            query.ParamByName("OperationDays").SetInt32(model.OperationDays);
            query.ParamByName("OtherName").SetString(model.OtherName);
            query.ParamByName("Other").SetString(model.Other);
            query.ParamByName("OtherName2").SetString(model.OtherName2);
            query.ParamByName("OtherName4").SetString(model.OtherName4);
            query.ParamByName("Other4").SetString(model.Other4);
            query.ParamByName("Other2").SetString(model.Other2);
            query.ParamByName("OtherName3").SetString(model.OtherName3);
            query.ParamByName("Other3").SetString(model.Other3);
            query.ParamByName("PtName").SetString(model.PtName);
            query.ParamByName("UpdateUserId").SetString(model.UpdateUserId);
            query.ParamByName("UpdateDate").SetDateTime(model.UpdateDate);
            query.ParamByName("CurrentDivNo").SetString(model.CurrentDivNo);
            query.ParamByName("CurrentDepartNo").SetString(model.CurrentDepartNo);
            query.ParamByName("CurrentBedNo").SetString(model.CurrentBedNo);
            query.ParamByName("TimeOfPreg").SetString(model.TimeOfPreg);
            query.ParamByName("Lactation").SetString(model.Lactation);
            query.ExecuteNonQuery();
        }

        /// <summary>
        /// Updates the body record for a visit with only the measurements the model supplies. When
        /// no row matches the VisitNo, it inserts a full row instead, so each call leaves a record
        /// in place.
        /// </summary>
        internal static void UpdateInpPtBodyRecord(Sql query, VitalSignsEntity model)
        {
            // Each optional clause ends with ", " and the UpdateUser/UpdateTime clauses always
            // close the list. The SET list is therefore never empty and never ends in a comma,
            // whichever fields are present.
            StringBuilder stb = new StringBuilder();
            stb.Append("UPDATE  HealthCare.dbo.InpPtBodyRecord SET ");
            if (model.takeDateTime.HasValue)
            {
                // Dates and numeric values are written into the SQL text with string.Format.
                // Height, Weight, Lactation and TimeOfPreg are passed as parameters instead.
                stb.Append(string.Format(" MeasureDate = '{0}' , ", model.takeDateTime));
            }
            if (!string.IsNullOrEmpty(model.Height))
            {
                stb.Append(" PtHeight = @PtHeight , ");
            }
            if (!string.IsNullOrEmpty(model.Weight))
            {
                stb.Append(" PtWeight = @PtWeight , ");
            }

            if (model.Temperature != null)
            {
                stb.Append(string.Format(" Temperature = {0} , ", model.Temperature));
            }
            if (model.Pulse != null)
            {
                stb.Append(string.Format(" Pulse = {0} , ", model.Pulse));
            }
            if (model.Respiration != null)
            {
                stb.Append(string.Format(" Respiration = {0} , ", model.Respiration));
            }
            if (model.Systolic != null)
            {
                stb.Append(string.Format(" Systolic = {0} , ", model.Systolic));
            }
            if (model.Diastolic != null)
            {
                stb.Append(string.Format(" Diastolic = {0} , ", model.Diastolic));
            }

            if (model.Lactation != null)
            {
                stb.Append(" Lactation = @Lactation , ");
            }
            if (model.TimeOfPreg != null)
            {
                stb.Append(" TimeOfPreg = @TimeOfPreg , ");
                // In the update path Gestation and TimeOfPreg receive the same parameter value.
                stb.Append(" Gestation = @TimeOfPreg , ");
            }
            if (model.HeartRate != null)
            {
                stb.Append(string.Format(" HeartRate = {0} , ", model.HeartRate));
            }

            // Updates are always stamped with user "9999" and the local time of this process.
            stb.Append(string.Format(" UpdateUser = '{0}' , ", "9999"));
            stb.Append(string.Format(" UpdateTime = '{0}'  ", DateTime.Now));
            stb.Append(" WHERE VisitNo = @VisitNo  ");

            query.Command.Clear();
            query.Command.Add(stb.ToString());
            // Parameters are bound under the same conditions that added their placeholders above.
            // Each condition here must stay in step with its clause, or a placeholder is left
            // without a value.
            if (!string.IsNullOrEmpty(model.Height))
            {
                query.ParamByName("PtHeight").SetDecimal(model.Height);
            }
            if (!string.IsNullOrEmpty(model.Weight))
            {
                query.ParamByName("PtWeight").SetDecimal(model.Weight);
            }
            if (model.Lactation != null)
            {
                query.ParamByName("Lactation").SetInt16(model.Lactation);
            }
            if (model.TimeOfPreg != null)
            {
                query.ParamByName("TimeOfPreg").SetInt16(model.TimeOfPreg);
            }
            query.ParamByName("VisitNo").SetString(model.VisitNo);
            // The affected-row count tells an existing visit row apart from a visit that has none
            // yet.
            int rowUpdate = query.ExecuteNonQuery();

            // Zero rows means no body record exists for this VisitNo, so one is inserted with
            // every column, including any null model fields.
            if (rowUpdate == 0)
            {
                string sql = @"INSERT  INTO HealthCare.dbo.InpPtBodyRecord
                                        ( VisitNo ,
                                          MeasureDate ,
                                          PtHeight ,
                                          PtWeight ,
                                          Temperature ,
                                          Pulse ,
                                          Respiration ,
                                          Systolic ,
                                          Diastolic ,
                                          RiskOfFalling ,
                                          UpdateUser ,
                                          UpdateTime ,
                                          ChartNo ,
                                          Lactation ,
                                          Gestation ,
                                          TimeOfPreg ,
                                          HeartRate
                                        )
                                VALUES  ( @VisitNo ,
                                          @MeasureDate ,
                                          @PtHeight ,
                                          @PtWeight ,
                                          @Temperature ,
                                          @Pulse ,
                                          @Respiration ,
                                          @Systolic ,
                                          @Diastolic ,
                                          @RiskOfFalling ,
                                          @UpdateUser ,
                                          @UpdateTime ,
                                          @ChartNo ,
                                          @Lactation ,
                                          @Gestation ,
                                          @TimeOfPreg ,
                                          @HeartRate
                                        )";

                query.Command.Clear();
                query.Command.Add(sql);
                query.ParamByName("VisitNo").SetString(model.VisitNo);
                // The insert path binds MeasureDate as a parameter, while the update path writes
                // takeDateTime into the SQL text.
                query.ParamByName("MeasureDate").SetDateTime(model.takeDateTime);
                query.ParamByName("PtHeight").SetDecimal(model.Height);
                query.ParamByName("PtWeight").SetDecimal(model.Weight);
                query.ParamByName("Temperature").SetDecimal(model.Temperature);
                query.ParamByName("Pulse").SetInt16(model.Pulse);
                query.ParamByName("Respiration").SetInt16(model.Respiration);
                query.ParamByName("Systolic").SetInt16(model.Systolic);
                query.ParamByName("Diastolic").SetInt16(model.Diastolic);
                query.ParamByName("RiskOfFalling").SetDBNull(DBNull.Value);
                // The inserted row also uses user "9999" and local time, matching the update path.
                query.ParamByName("UpdateUser").SetString("9999");
                query.ParamByName("UpdateTime").SetDateTime(DateTime.Now);
                query.ParamByName("ChartNo").SetString(model.ChartNo);
                query.ParamByName("Lactation").SetInt16(model.Lactation);
                // Gestation becomes 1 when TimeOfPreg is above zero, otherwise 0. For example, 12
                // gives 1 and 0 gives 0.
                query.ParamByName("Gestation").SetInt16(model.TimeOfPreg > 0 ? 1 : 0);
                query.ParamByName("TimeOfPreg").SetInt16(model.TimeOfPreg);
                query.ParamByName("HeartRate").SetInt16(model.HeartRate);
                query.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// 保存住院病人费用
        /// </summary>
        /// <param name="query"></param>
        /// <param name="model"></param>
        /// <param name="recordId"></param>
        public static bool SaveExpandItemCharge(Sql query,ExecDTO model, string recordId)
        {
            // The patient row ties the record to its visit, bed and item. An empty result throws
            // before any charge is written.
            DataTable ptData = GetPtDataByRecordId(query, recordId);
            if (ptData == null || ptData.Rows.Count <= 0)
            {
                throw new ArgumentNullException("保存住院执行费用，未查询到病人信息");
            }
            DataRow ptRow = ptData.Rows[0];
            // ItemNo from the patient row selects the order-item charges. The material charges are
            // selected by the record id itself.
            string itemNo = StrHelepr.Obj2StrTrim(ptRow["ItemNo"]);
            DataTable selectTable = GetMedItemCharge(query, itemNo);
            DataTable medMaterial = GetMedMaterial(query, recordId);


                // Holds the fee codes already written, so each distinct FeeItemCode produces at
                // most one charge row per call.
                IList<string> itemChargeCodes = new List<string>();

                // The rows are copied into lists so both loops can search them with
                // FirstOrDefault.
                var chargeSelects =selectTable.Rows.Cast<DataRow>().ToList();
                var medMaterialTable = medMaterial.Rows.Cast<DataRow>().ToList();
                // The default option is Required, so inside ExecExpandMeditem this scope joins the
                // outer transaction. Its Complete does not commit alone; the outer scope decides.
                using (TransactionScope trs = new TransactionScope())
                {
                    //{判断药品费用}
                    foreach (DataRow row in chargeSelects)
                    {
                        // First pass: each distinct order-charge code is paired with the first
                        // material row that has the same code, or with null if there is none.
                        string itemChargeCode = StrHelepr.Obj2StrTrim(row["FeeItemCode"]);
                        if (!itemChargeCodes.Contains(itemChargeCode))
                        {

                            itemChargeCodes.Add(itemChargeCode);
                            //查询对象出检表
                            var expandRow = medMaterialTable.FirstOrDefault(n => itemChargeCode == StrHelepr.Obj2StrTrim(n["FeeItemCode"]));
                            // For example, order charges F1 and F2 with materials F2 and F3
                            // produce (F1, null) and (F2, F2 material) in this pass.
                            AddMedItemExpandItemCharge(query, ptRow, row, expandRow, model.ExecuteUserId1);
                        }

                    }
                    //{判断物资费用}
                    foreach (DataRow expandRow in medMaterialTable)
                    {

                        //{取出物资项目编码}
                        string itemChargeCode = StrHelepr.Obj2StrTrim(expandRow["FeeItemCode"]);
                        //检查是否出检的药品是不是已经收费
                        if (!itemChargeCodes.Contains(itemChargeCode))
                        {
                            // Because every order-charge code was added in the first pass, the
                            // lookup below always finds null. Continuing the example, F3 is
                            // written as (null, F3 material), making three rows in all.
                            itemChargeCodes.Add(itemChargeCode);
                            //查询对象出检表
                            var row = chargeSelects.FirstOrDefault(n => itemChargeCode == StrHelepr.Obj2StrTrim(n["FeeItemCode"]));
                            AddMedItemExpandItemCharge(query, ptRow, row, expandRow, model.ExecuteUserId1);
                        }
                    }

                    // Completing the inner scope only votes to commit. An exception in a later
                    // step of the caller still rolls these rows back.
                    trs.Complete();
                }
               
           
            // Always true. Failures come out as exceptions, not as a false result.
            return true;
        }

        /// <summary>
        /// Inserts one MedItemExpandChange row that joins the patient and record columns with an
        /// optional order-charge side and an optional material side. ChargeID comes from a
        /// sequence, IsMakeup is fixed at 0, and UpdateTime is the server time.
        /// </summary>
        private static bool AddMedItemExpandItemCharge(Sql query, DataRow ptRow, DataRow itemChargeRow, DataRow expandItemChargeRow, string empNo)
          {
            string sql = @"
                         INSERT HealthCare.dbo.MedItemExpandChange
                                 ( ChargeID,RecordId ,
                                   PreExecTime ,
                                   ExecTime ,
                                   ItemNo ,
                                   OrderNo ,
                                   ChartNo ,
                                   PtName ,
                                   Ward ,
                                   DivNo ,
                                   DivName ,
                                   DepartNo ,
                                   DepartName ,
                                   BedNo ,
                                   RoomBed ,
                                   ItemChargeId ,
                                   ItemChargeCode ,
                                   ItemChargeName ,
                                   ItemChargeNum ,
                                   ItemChargeIsSelf ,
                                   ExpandItemChargeID ,
                                   ExpandItemChargeCode ,
                                   ExpandItemChargeName ,
                                   ExpandItemNum ,
                                   ExpandItemIsSelf ,
                                   IsMakeup ,
                                   ItemCode,
                                   ItemName,
                                   UpdateUser ,VisitNo,IsDrug,
                                   UpdateTime
                                 )
                         VALUES  (  (NEXT VALUE FOR HealthCare.dbo.Seq_MedItemExpandCharge_ChargeID) ,@RecordId ,
                                    @PreExecTime ,
                                    @ExecTime ,
                                    @ItemNo ,
                                    @OrderNo ,
                                    @ChartNo ,
                                    @PtName ,
                                    @Ward ,
                                    @DivNo ,
                                    @DivName ,
                                    @DepartNo ,
                                    @DepartName ,
                                    @BedNo ,
                                    @RoomBed ,
                                    @ItemChargeId ,
                                    @ItemChargeCode ,
                                    @ItemChargeName ,
                                    @ItemChargeNum ,
                                    @ItemChargeIsSelf ,
                                    @ExpandItemChargeID ,
                                    @ExpandItemChargeCode ,
                                    @ExpandItemChargeName ,
                                    @ExpandItemNum ,
                                    @ExpandItemIsSelf ,
                                    0 ,
                                    @ItemCode,
                                    @ItemName,
                                    @UpdateUser ,@VisitNo,@IsDrug,
                                    GETDATE()  -- UpdateTime - datetime
                                 )";

            query.Command.Clear();
            query.Command.Add(sql);
            // These column names must match those selected by GetPtDataByRecordId. ExecuteTime is
            // the value ExecMedExpanItem wrote earlier in the same transaction.
            query.ParamByName("RecordId").SetString(ptRow["RecordId"]);
            query.ParamByName("PreExecTime").SetDateTime(ptRow["PreExecTime"]);
            query.ParamByName("ExecTime").SetDateTime(ptRow["ExecuteTime"]);
            query.ParamByName("ItemNo").SetString(ptRow["ItemNo"]);
            query.ParamByName("OrderNo").SetString(ptRow["OrderNo"]);
            query.ParamByName("ChartNo").SetString(ptRow["ChartNo"]);
            query.ParamByName("PtName").SetString(ptRow["PtName"]);
            query.ParamByName("Ward").SetString(ptRow["Ward"]);
            query.ParamByName("DivNo").SetString(ptRow["DivNo"]);
            query.ParamByName("DivName").SetString(ptRow["DivName"]);
            query.ParamByName("DepartNo").SetString(ptRow["DepartNo"]);
            query.ParamByName("DepartName").SetString(ptRow["DepartName"]);
            query.ParamByName("BedNo").SetString(ptRow["BedNo"]);
            query.ParamByName("RoomBed").SetString(ptRow["RoomBed"]);
            query.ParamByName("ItemCode").SetString(ptRow["ItemCode"]);
            query.ParamByName("ItemName").SetString(ptRow["ItemName"]);
            // A missing order-charge side is stored as empty strings and a DBNull quantity.
            if (itemChargeRow != null)
            {
                query.ParamByName("ItemChargeId").SetString(itemChargeRow["ChargeID"]);
                query.ParamByName("ItemChargeCode").SetString(itemChargeRow["FeeItemCode"]);
                query.ParamByName("ItemChargeName").SetString(itemChargeRow["FeeItemName"]);
                query.ParamByName("ItemChargeNum").SetDecimal(itemChargeRow["number"]);
                query.ParamByName("ItemChargeIsSelf").SetString(itemChargeRow["IsSelf"]);
            }
            else
            {
                query.ParamByName("ItemChargeId").SetString("");
                query.ParamByName("ItemChargeCode").SetString("");
                query.ParamByName("ItemChargeName").SetString("");
                query.ParamByName("ItemChargeNum").SetDecimal(DBNull.Value);
                query.ParamByName("ItemChargeIsSelf").SetString("");
            }
            // The material side is filled the same way, with blanks when no material row matches
            // the code.
            if (expandItemChargeRow != null)
            {
                query.ParamByName("ExpandItemChargeID").SetString(expandItemChargeRow["ChargeId"]);
                query.ParamByName("ExpandItemChargeCode").SetString(expandItemChargeRow["FeeItemCode"]);
                query.ParamByName("ExpandItemChargeName").SetString(expandItemChargeRow["FeeItemName"]);
                query.ParamByName("ExpandItemNum").SetDecimal(expandItemChargeRow["number"]);
                query.ParamByName("ExpandItemIsSelf").SetString(expandItemChargeRow["IsSelf"]);
            }
            else
            {
                query.ParamByName("ExpandItemChargeID").SetString("");
                query.ParamByName("ExpandItemChargeCode").SetString("");
                query.ParamByName("ExpandItemChargeName").SetString("");
                query.ParamByName("ExpandItemNum").SetString(DBNull.Value);
                query.ParamByName("ExpandItemIsSelf").SetString("");
            }
            // VisitNo and OrderType come from the material row when one is given, otherwise from
            // the patient row. The material row must therefore carry both columns.
            DataRow visitRow = expandItemChargeRow ?? ptRow;
            query.ParamByName("UpdateUser").SetString(empNo);
            query.ParamByName("VisitNo").SetString(visitRow["VisitNo"]);
            // IsDrug is true only for OrderType "2", the same value that ExecExpandMeditem treats
            // as a drug when choosing a reversal routine.
            query.ParamByName("IsDrug").SetBool(StrHelepr.Obj2StrTrim(visitRow["OrderType"]) == "2");
            query.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Returns at most one row, joining the inpatient view to the expansion order by VisitNo
        /// and to the expansion item by RecordId. A record whose visit is not in the inpatient view
        /// returns an empty table.
        /// </summary>
        static DataTable GetPtDataByRecordId(Sql query,string recordId)
        {
            string sql = @"SELECT  top 1
                                i.PtName ,
                                i.DivNo ,
                                i.DivName ,
                                i.Ward ,
                                i.DepartNo ,
                                i.DepartName ,
                                i.VisitNo ,
                                i.ChartNo ,
		                        i.BedNo,
		                        i.RoomBed,
                                eo.OrderNo ,
                                ei.ItemNo ,
                                eo.PreExecTime ,
                                ei.ExecuteTime,
                                ei.ItemCode,
		                        ei.ItemName,ei.OrderType,
                                ei.RecordId
                        FROM    HealthCare.dbo.V_Select_InPatient i
                                JOIN HealthCare.dbo.MedExpanOrder eo ON eo.VisitNo = i.VisitNo
                                JOIN HealthCare.dbo.MedExpanItem ei ON ei.RecordId = eo.RecordId
                        WHERE   ei.RecordId=@RecordId
                        ";
            query.Command.Clear();
            query.Command.Add(sql);
            query.ParamByName("RecordId").SetString(recordId);
            DataTable table = query.ExecuteQuery();
            return table;
        }


        /// <summary>
        /// 根据医嘱项目查找执行费用
        /// </summary>
        /// <param name="query"></param>
        /// <param name="itemNo"></param>
        /// <returns></returns>
        static DataTable GetMedItemCharge(Sql query, string itemNo)
        {
            // Rows with IsDel 0 or NULL both count as active charges for the item.
            string sql = @"SELECT * FROM HealthCare.dbo.V_In_OrderCharge WHERE ItemNo=@ItemNo and (IsDel=0 OR IsDel IS NULL)";
            query.Command.Clear();
            query.Command.Add(sql);
            query.ParamByName("ItemNo").SetString(itemNo);
            DataTable table = query.ExecuteQuery();
            return table;
        }

        /// <summary>
        /// 根据执行记录
        /// </summary>
        /// <param name="query"></param>
        /// <param name="recordId"></param>
        /// <returns></returns>
        public static DataTable GetMedMaterial(Sql query, string recordId)
        {
            // Adds Money as StandardPrice times number, and the OrderType of the expansion item.
            // Charge rows later read FeeItemCode, ChargeId, FeeItemName, number, IsSelf and
            // VisitNo from this result.
            string sql = @"SELECT  i.*,StandardPrice*number  [Money],ei.OrderType  
                        FROM HealthCare.dbo.V_In_ExpandOrderCharge i 
                        JOIN HealthCare.dbo.MedExpanItem ei ON ei.RecordId=i.RecordId 
                        WHERE   i.RecordId=@RecordId ";
            query.Command.Clear();
            query.Command.Add(sql);
            query.ParamByName("RecordId").SetString(recordId);
            DataTable table = query.ExecuteQuery();
            return table;
        }


        /// <summary>
        /// Returns the trimmed first value for the site and parameter id, or an empty string when
        /// no row exists. It replaces the command text of the query it is given, so callers must
        /// add their own statement afterwards.
        /// </summary>
        protected static string GetParam(Sql query, string key, string siteno)
        {
            try
            {
                string strSql = "SELECT ParamValue FROM  HealthCare.dbo.SiteParamCtrl WHERE SiteNo=@SiteNo AND ParamID=@ParamID AND IsDel=0";
                query.Command.Clear();
                query.Command.Add(strSql);
                query.ParamByName("SiteNo").SetString(siteno);
                query.ParamByName("ParamID").SetString(key);
                DataTable dt = query.ExecuteQuery();
                if (dt != null && dt.Rows.Count > 0)
                {
                    return StrHelepr.Obj2StrTrim(dt.Rows[0][0]);
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                // Any error is logged under LogCatagories.BLL and turned into an empty string, so
                // callers see the same result as for a missing parameter.
                LogHelper.LogError(string.Format("获取参数错误:{0}  {1}\r\n{2}", key, e.Message, e.StackTrace), LogCatagories.BLL);
                return string.Empty;
            }
        }
    }
}
