-- The table of the ExpandHelper stand-in: one row per expansion call it accepted.
CREATE TABLE IF NOT EXISTS HealthCare.ExpandCall (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Method VARCHAR(40) NOT NULL,
  OrderNo VARCHAR(30) NOT NULL,
  Qty DECIMAL(18,4)
);
