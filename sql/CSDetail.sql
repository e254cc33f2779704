-- The table that the import inserts into; text columns are sized by the lengths that the import checks.
create schema if not exists dbo;

create table if not exists dbo.CSDetail (
    单据编号 text,
    客户姓名 varchar(16),
    客户电话 varchar(32),
    客户地址 text,
    购买商店 varchar(24),
    购买日期 timestamp,
    产品类别 varchar(16),
    产品型号 text,
    网点代码 text,
    网点地址 text,
    预约日期 timestamp
);
